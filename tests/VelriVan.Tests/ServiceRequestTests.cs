/*
 * Tests the boom gate override and the Request For Services form as the default user. The form
 * loads behind a waiting page, so OnRequestForm polls the screen until the Save button appears. A
 * request is built in order: a container fills in its sizes, a customer is picked from a search,
 * and services are checked and listed. Save checks each step before sending, and the records kept
 * by the test server show what arrived.
 */
using Xunit;

namespace VelriVan.Tests
{
    public class ServiceRequestTests
    {
        static Session OnRequestForm()
        {
            var app = new Session();
            app.LogIn();
            // The loading page is drawn while it waits, then the form takes its place.
            Assert.Contains("Loading.. Please wait..", app.Do("tap Operational Inquiry", "tap Request For Services (RFS)"));
            // Polls for at most ten seconds; if the form never appears, the tests that follow fail
            // on their own assertions.
            app.WaitFor("(Save)");
            return app;
        }

        [Fact]
        public void BoomGateOverrideNeedsTheUsersSecurityCode()
        {
            using var app = new Session();
            app.LogIn();
            string booths = app.Do("tap Operational Inquiry", "tap Boom Gate");
            Assert.Contains("  * Gate 1 Booth A | 10.20.1.11", booths);
            Assert.Contains("  * Gate 2 Booth B | 10.20.1.12", booths);

            string form = app.Do("tap Gate 2 Booth B");
            Assert.StartsWith("Gate 2 Booth B\nBack\n", form);

            string refused = app.Do("type Container Number = TGHU8812345", "type Remarks = Scanner down", "type Security Code = 1111", "tap Confirm Override");
            Assert.Contains("[alert] Override Boom Gate: Invalid Security Code provided, please try again!", refused);
            // A refused code stores no override on the server.
            Assert.Empty(app.Records.Overrides);

            string sent = app.Do("tap OK", "type Security Code = BG7731", "tap Confirm Override");
            // The second code is accepted for the logged-in user, whose name appears in the
            // message.
            Assert.Contains("Override sent\nBoom gate of Gate 2 Booth B opened for TGHU8812345 by jdelacruz.", sent);
            var done = Assert.Single(app.Records.Overrides);
            // The server record keeps the booth's name and address from the tapped row, and the
            // remarks as typed.
            Assert.Equal(("Gate 2 Booth B", "10.20.1.12", "Scanner down"), (done.BoothName, done.IPAddress, done.Remarks));

            Assert.Contains("Boom Gate Override", app.Do("tap Back"));
        }

        [Fact]
        public void ContainerFillsTheRequestAndAddsEachSizeToTheRemarks()
        {
            using var app = OnRequestForm();
            Assert.Contains("Request For Services\n", app.Screen);
            Assert.Contains("Remarks\n40\n", app.Do("type Container Number = TGHU8812345", "enter Container Number"));
            // Each container adds its size to Remarks, separated by a space: 40, then 40 20.
            Assert.Contains("Remarks\n40 20\n", app.Do("type Container Number = MSCU5500017", "enter Container Number"));
        }

        [Fact]
        public void CustomerIsPickedFromTheSearchedList()
        {
            using var app = OnRequestForm();
            string first = app.Do("type Customer Name = luzon", "enter Customer Name");
            // Searching for a customer before any container is entered is refused.
            Assert.Contains("[alert] Add Service Request: Please input Container Number first!", first);

            string list = app.Do("tap OK", "type Container Number = TGHU8812345", "enter Container Number", "enter Customer Name");
            Assert.Contains("  * Name | Luzon Agri Traders |", list);
            Assert.Contains("  * Name | Luzon Cold Storage Inc. |", list);
            // The search matches part of the name in any case, so luzon finds both Luzon customers
            // and not Visayas.
            Assert.DoesNotContain("Visayas", list);

            string other = app.Do("type Customer Name = hardware", "enter Customer Name");
            Assert.Contains("  * Name | Visayas Hardware Supply | Address | 40 Colon St., Sample Town", other);
            Assert.DoesNotContain("Luzon", other);

            // Tapping a customer picks it, and Back shows its name in the form.
            Assert.Contains("[Customer Name: Visayas Hardware Supply]", app.Do("tap Visayas Hardware Supply", "tap Back"));
        }

        [Fact]
        public void ServicesAreCheckedBeforeTheyJoinTheList()
        {
            using var app = OnRequestForm();
            app.Do("type Container Number = TGHU8812345", "enter Container Number", "tap Add Service");
            Assert.Contains("  * Service Description | REEFER MONITORING | Rate | 650.75", app.Screen);
            // Add to List with no service picked is refused.
            Assert.Contains("[alert] Add Service Request: Invalid service request, should not be blank!", app.Do("tap Add to List"));

            string filtered = app.Do("tap OK", "type Service Description = spot", "enter Service Description");
            Assert.Contains("  * Service Description | SPOT CHECKING | Rate | 850.00", filtered);
            Assert.DoesNotContain("WEIGHING", filtered);

            string picked = app.Do("tap SPOT CHECKING");
            Assert.Contains("[Service Description: SPOT CHECKING]\nRates\n850.00\n", picked);
            Assert.Contains("Quantity not a valid value!", app.Do("type Quantity/Volume = 2.5", "tap Add to List"));
            // Quantities 2.5 and 0 are both refused; 2 passes on the next line.
            Assert.Contains("Quantity not a valid value!", app.Do("tap OK", "type Quantity/Volume = 0", "tap Add to List"));
            Assert.Contains("[alert] Add Service Request: Service added in the list!", app.Do("tap OK", "type Quantity/Volume = 2", "tap Add to List"));
            // Adding the same service twice is refused.
            Assert.Contains("Service request already in list!", app.Do("tap OK", "tap Add to List"));

            // Emptying the filter brings WEIGHING back into the list.
            app.Do("tap OK", "type Service Description = ", "enter Service Description", "tap WEIGHING", "type Quantity/Volume = 1", "tap Add to List", "tap OK");
            string lines = app.Do("tap Back");
            Assert.Contains("  * Line Number | Quantity/Volume | 1 | 2 | Description | SPOT CHECKING", lines);
            // Lines are numbered in the order they were added.
            Assert.Contains("  * Line Number | Quantity/Volume | 2 | 1 | Description | WEIGHING", lines);

            Assert.Contains("[confirm] Request For Services: Are you sure you want to clear the list?", app.Do("tap Add Service", "tap Clear List"));
            // Cancel keeps the list.
            Assert.Contains("WEIGHING", app.Do("tap Cancel", "tap Back"));
            Assert.Contains("No record found!", app.Do("tap Add Service", "tap Clear List", "tap Confirm", "tap Back"));
        }

        [Fact]
        public void SaveSaysWhatIsMissingThenSavesAndClears()
        {
            using var app = OnRequestForm();
            Assert.Contains("[alert] Save Request For Services: Please complete required information!", app.Do("tap Save"));
            // A container alone is not enough; the customer is also required.
            Assert.Contains("Please complete required information!", app.Do("tap OK", "type Container Number = TGHU8812345", "enter Container Number", "tap Save"));

            app.Do("tap OK", "type Customer Name = cold", "enter Customer Name", "tap Luzon Cold Storage Inc.", "tap Back");
            // With container and customer set, the next check is for at least one service.
            Assert.Contains("[alert] Save Request For Services: No service details found!", app.Do("tap Save"));

            app.Do("tap OK", "tap Add Service", "tap WEIGHING", "type Quantity/Volume = 3", "tap Add to List", "tap OK", "tap Back");
            // A save that cannot reach the server says so and keeps the form.
            string host = VelriVan.App.MobilePortHost;
            VelriVan.App.MobilePortHost = "http://127.0.0.1:9";
            // The same shared-host swap as in the demurrage test: the save fails and the form
            // keeps its values for the retry.
            Assert.Contains("[alert] Save Request For Services: Something went wrong, please try again.", app.Do("tap Save"));
            VelriVan.App.MobilePortHost = host;
            string saved = app.Do("tap OK", "tap Save");
            Assert.Contains("[alert] Save Request For Services: RFS with number 000001 has been saved.", saved);
            // A successful save empties the form's fields.
            Assert.Contains("[Container Number: ]\n[Customer Name: ]\n", saved);
            var request = Assert.Single(app.Records.Requests);
            Assert.Equal(("REG-2026-0412", "C0102", "40"), (request.RegistryNumber, request.CustomerCode, request.Remarks));
            // The request carries customer code C0102 for Luzon Cold Storage Inc. and each service
            // as code x quantity, here WEIGHING as WGH01 x 3.
            Assert.Equal(new[] { "WGH01 x 3" }, request.Services);

            // The next request starts without the last one's customer.
            app.Do("tap OK", "type Container Number = MSCU5500017", "enter Container Number");
            Assert.Contains("Please complete required information!", app.Do("tap Save"));
        }
    }
}
