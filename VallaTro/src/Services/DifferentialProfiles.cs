namespace VallaTro.Services
{
    /// <summary>
    /// Saved differential profiles; the locator registers it and nothing calls it yet.
    /// </summary>
    public class DifferentialProfiles
    {
    }
}
