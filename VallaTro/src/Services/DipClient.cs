namespace VallaTro.Services
{
    /// <summary>
    /// Client for DIP corrections; the locator registers it and nothing calls it yet.
    /// </summary>
    public class DipClient
    {
    }
}
