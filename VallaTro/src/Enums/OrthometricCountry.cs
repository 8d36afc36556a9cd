namespace VallaTro.Enums
{
    /// <summary>
    /// Country of the saved geoid model.
    /// </summary>
    public enum OrthometricCountry
    {
    }
}
