namespace VallaTro.Enums
{
    /// <summary>
    /// Saved altitude reference.
    /// </summary>
    public enum AltitudeReferenceType
    {
    }
}
