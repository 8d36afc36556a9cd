namespace VallaTro.Services
{
    /// <summary>
    /// Watches the device's own location; the locator registers it and nothing calls it yet.
    /// </summary>
    public class LocationWatcherService
    {
    }
}
