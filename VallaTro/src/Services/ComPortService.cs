namespace VallaTro.Services
{
    /// <summary>
    /// Passes receiver data on to a COM port; the locator registers it and nothing calls it yet.
    /// </summary>
    public class ComPortService
    {
    }
}
