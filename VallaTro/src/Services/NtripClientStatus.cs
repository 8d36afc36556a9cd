namespace VallaTro.Services
{
    /// <summary>
    /// States a correction-stream client reports while connecting and then receiving.
    /// </summary>
    public enum NtripClientStatus
    {
        /// <summary>
        /// Connecting
        /// </summary>
        Starting,

        /// <summary>
        /// Receiving Data
        /// </summary>
        Receiving
    }
}
