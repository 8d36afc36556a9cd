namespace VallaTro.Enums
{
    /// <summary>
    /// Link over which the receiver is reached.
    /// </summary>
    public enum ReceiverConnectionType
    {
        Bluetooth,
        USB
    }
}
