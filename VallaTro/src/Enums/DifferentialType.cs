namespace VallaTro.Enums
{
    /// <summary>
    /// Differential fix the alarm requires; the integers are the combo values.
    /// </summary>
    public enum DifferentialType
    {
        Off,
        Any_DGNSS,
        RTK_FixedOrFloat,
        RTK_Fixed
    }
}
