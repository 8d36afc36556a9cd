namespace VallaTro.Services
{
    /// <summary>
    /// Feeds the receiver's position to mock location; the locator registers it and nothing calls it yet.
    /// </summary>
    public class MockLocationDataProvider
    {
    }
}
