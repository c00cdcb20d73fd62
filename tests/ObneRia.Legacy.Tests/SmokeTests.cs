using Xunit;
namespace ObneRia.Legacy.Tests
{
    [Collection("host")]
    public class SmokeTests
    {
        private readonly LegacyHostFixture host;
        public SmokeTests(LegacyHostFixture host) { this.host = host; }
        [Fact]
        public void Home()
        {
            var body = host.Client.GetStringAsync("").Result;
            Assert.Contains("Hello", body);
        }
    }
}
