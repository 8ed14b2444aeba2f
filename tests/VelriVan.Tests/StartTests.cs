/*
 * Starts without a login and checks the main page's tiles and Log In button. It then checks that
 * About Us shows four rows and that Back restores the main page.
 */
using Xunit;

namespace VelriVan.Tests
{
    public class StartTests
    {
        [Fact]
        public void MainPageShowsItsTilesAndAboutUsReturnsToIt()
        {
            using var app = new Session();
            string main = app.Screen;
            Assert.Contains("Container Inquiry | View container information.", main);
            Assert.Contains("Broker Pre Entry Check | Check container status.", main);
            Assert.Contains("Empty Quota Board | View empty quota.", main);
            Assert.Contains("Vessel Schedule | List vessel schedule and information.", main);
            Assert.Contains("Contact Us", main);
            Assert.Contains("(Log In)", main);

            string about = app.Do("tap About Us");
            Assert.Equal(4, about.Split('\n').Count(l => l.StartsWith("  * ")));
            Assert.Contains("Bayside Terminals Inc. (BTI)", about);

            // Back must redraw the main page exactly, character for character.
            Assert.Equal(main, app.Do("tap Back"));
        }
    }
}
