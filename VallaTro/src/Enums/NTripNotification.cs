namespace VallaTro.Enums
{
    /// <summary>
    /// Why the correction stream stopped or failed.
    /// </summary>
    public enum NTripNotification
    {
        ConnectionBroken,
        ConnectionError,
        ConnectionTimeout,
        TimeoutError,
        AuthError,
        WrongGGALine,
        ArgumentError,
        UnknownError,
        NtripDisabled
    }
}
