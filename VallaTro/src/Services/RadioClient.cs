namespace VallaTro.Services
{
    /// <summary>
    /// Client for radio corrections; the locator registers it and nothing calls it yet.
    /// </summary>
    public class RadioClient
    {
    }
}
