using System.Threading.Tasks;
using Xunit;

namespace CyreTo.Tests
{
    public class StartTests : AppTest
    {
        [Fact]
        public async Task LaunchShowsHomeWithBannersCategoriesAndTabs()
        {
            await Shows("العدسات اللاصقة");
            Assert.Contains("(image banner-bella.jpg)", Text);
            Assert.Contains("الرئيسية", Text);
            Assert.Contains("حسابي", Text);
        }
    }
}
