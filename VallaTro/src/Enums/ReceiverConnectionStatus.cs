namespace VallaTro.Enums
{
    /// <summary>
    /// State of the link to the receiver.
    /// </summary>
    public enum ReceiverConnectionStatus
    {
        Connected,
        Disconnected
    }
}
