namespace VallaTro.Models.NTrip
{
    /// <summary>
    /// Saved caster profile; only Settings names it.
    /// </summary>
    public class Profile
    {
    }
}
