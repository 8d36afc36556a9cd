namespace VallaTro.Enums
{
    /// <summary>
    /// Saved altitude unit.
    /// </summary>
    public enum AltitudeUnits
    {
    }
}
