namespace VallaTro.Models
{
    /// <summary>
    /// Saved datum shift; only Settings names it.
    /// </summary>
    public class DatumShiftSettings
    {
    }
}
