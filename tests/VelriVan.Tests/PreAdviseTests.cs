/*
 * Checks the PreAdvise Container screen that msantos opens from Operational Inquiry. It covers the
 * two menu rows, the slide menu, the empty-container form's text fields and location switches, and
 * the laden details page reached from Export.
 */
using Xunit;

namespace VelriVan.Tests
{
    public class PreAdviseTests
    {
        static Session OnPreAdviseScreen()
        {
            var app = new Session();
            app.LogIn("msantos", "Quay-4417");
            app.Do("tap Operational Inquiry", "tap PreAdvise Container");
            return app;
        }

        [Fact]
        public void PreAdviseTileOpensItsScreenWithItsMenu()
        {
            using var app = OnPreAdviseScreen();
            // The <currentbalance> text is drawn as it stands in each menu row.
            Assert.Contains("  * <currentbalance> | Recirculation | Preadvise empty container.", app.Screen);
            Assert.Contains("  * <currentbalance> | Export | Preadvise laden container.", app.Screen);
            // The app icon opens the slide menu, and Operational Inquiry from that menu returns to
            // the tile list that holds PreAdvise Container.
            Assert.Contains("[slide menu]", app.Do("tap appIcon"));
            Assert.Contains("| PreAdvise Container |", app.Do("tap Operational Inquiry"));
        }

        [Fact]
        public void EmptyFormTakesTextAndItsSwitchesToggle()
        {
            using var app = OnPreAdviseScreen();
            string form = app.Do("tap Recirculation", "type Container Operator = Blue Ocean Lines", "type Plate Number = NBC 1234");
            Assert.Contains("[Container Operator: Blue Ocean Lines]", form);
            Assert.Contains("[Plate Number: NBC 1234]", form);

            string returned = app.Do("toggle switchReturn");
            Assert.Contains("<switchReturn: on>", returned);
            // Consignee Return leaves the terminal location alone.
            Assert.Contains("<switchManila: on>\n<switchBatangas: off>", returned);
            // Manila and Batangas act as one choice: turning Batangas on turns Manila off.
            Assert.Contains("<switchManila: off>\n<switchBatangas: on>", app.Do("toggle switchBatangas"));
        }

        [Fact]
        public void ExportOpensTheLadenDetailsOverTheRegistry()
        {
            using var app = OnPreAdviseScreen();
            Assert.Contains("(Proceed to Details)", app.Do("tap Export"));
            // Details open as their own page with a Back button, and Back returns to the laden
            // form.
            string details = app.Do("tap Proceed to Details");
            Assert.StartsWith("PreAdvise (Laden Details)\nBack\n", details);
            Assert.Contains("[Seal No: S-0042]", app.Do("type Seal No = S-0042"));
            Assert.StartsWith("PreAdvise (Laden)\n", app.Do("tap Back"));
        }
    }
}
