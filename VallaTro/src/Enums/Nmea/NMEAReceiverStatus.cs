namespace VallaTro.Enums.Nmea
{
    /// <summary>
    /// Whether sentences are arriving from the receiver.
    /// </summary>
    public enum NMEAReceiverStatus
    {
        Receiving,
        NotReceiving
    }
}
