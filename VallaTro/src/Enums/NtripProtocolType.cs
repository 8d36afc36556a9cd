namespace VallaTro.Enums
{
    /// <summary>
    /// NTRIP version 1 over plain TCP, or version 2 over TLS.
    /// </summary>
    public enum NtripProtocolType
    {
        HTTP,
        HTTPS
    }
}
