namespace VallaTro.Enums
{
    /// <summary>
    /// Units the alarm limits are shown in.
    /// </summary>
    public enum UnitType
    {
        Meters,
        Centimeters,
        Feet,
        Inches
    }
}
