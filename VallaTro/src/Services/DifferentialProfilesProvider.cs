namespace VallaTro.Services
{
    /// <summary>
    /// Stores differential profiles; the locator registers it and nothing calls it yet.
    /// </summary>
    public class DifferentialProfilesProvider
    {
    }
}
