namespace VallaTro.Services
{
    /// <summary>
    /// Passes receiver data on through a named pipe; the locator registers it and nothing calls it yet.
    /// </summary>
    public class PipeService
    {
    }
}
