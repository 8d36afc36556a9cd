using Xunit;

namespace VallaTro.Tests
{
    public class LocatorTests
    {
        [Fact]
        public void EveryLocatorPropertyResolves()
        {
            foreach (var property in typeof(VallaTro.ViewModels.ViewModelLocator).GetProperties())
                Assert.NotNull(property.GetValue(Locator.Instance));
        }
    }
}
