namespace VallaTro.Enums
{
    /// <summary>
    /// Whether the correction stream runs; Disabled is the default.
    /// </summary>
    public enum NTripServiceStatus
    {
        Disabled,
        Enabled
    }
}
