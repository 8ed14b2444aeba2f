/*
 * Exercises the operational screens: container lookups with and without a login, history walking,
 * broker checks, the empty quota board, vessel schedule, truck status and demurrage. Several tests
 * type values in lower case and expect them back in upper case. The demurrage validity test swaps
 * the shared static MobilePortHost to force a failed update and then restores it. That relies on
 * the assembly running tests one at a time.
 */
using Xunit;

namespace VelriVan.Tests
{
    public class OperationalTests
    {
        [Fact]
        public void ContainerInquiryShowsTheRowsWithRemarksOneALine()
        {
            using var app = new Session();
            // The number is typed in lower case and comes back in upper case, and pressing enter
            // on the field runs the lookup.
            string found = app.Do("tap Container Inquiry", "type Container Number = tghu8812345", "enter Container Number");
            Assert.Contains("  * Container Number | TGHU8812345\n", found);
            Assert.Contains("  * Status | Gate Out", found);
            Assert.Contains("  * Remarks | Released to consignee / Seal intact / Weighed 28.4 t", found);
            Assert.Contains("  * Transport Remarks | 1. Truck NBC 1234 / 2. Driver R. Lopez / 3. ETA warehouse 16:00", found);
            // Without a login the history cannot be walked.
            Assert.DoesNotContain("Previous", found);

            string unknown = app.Do("type Container Number = ZZZU0000000", "enter Container Number");
            // An unknown number draws no result rows at all, not stale rows from the previous
            // lookup.
            Assert.DoesNotContain("  * ", unknown);
            Assert.Contains("No record found!", unknown);
        }

        [Fact]
        public void ContainerInquiryLooksUpAtTheChosenLocation()
        {
            using var app = new Session();
            Assert.Contains("No record found!", app.Do("tap Container Inquiry", "type Container Number = CAIU7000333", "enter Container Number"));
            // The same number is found only after switching the location to Batangas, so the
            // lookup is made against the chosen terminal.
            Assert.Contains("  * Remarks | Stacked at B-02-01", app.Do("toggle switchBatangas", "enter Container Number"));
        }

        [Fact]
        public void HistoryIsWalkedWithPreviousAndNextUpToItsEnds()
        {
            using var app = new Session();
            app.LogIn();
            string latest = app.Do("tap Operational Inquiry", "tap Container Inquiry", "type Container Number = TGHU8812345", "enter Container Number");
            Assert.Contains("  * Status | Gate Out", latest);
            // The newest entry comes first: Previous is offered, Next is not.
            Assert.Contains("Previous", latest);
            Assert.DoesNotContain("Next", latest);

            string middle = app.Do("tap Previous");
            Assert.Contains("  * Status | In Yard", middle);
            Assert.Contains("  * Transport Remarks | 1. Trucker assigned / 2. Gate pass printed", middle);
            Assert.Contains("Next", middle);

            // Three entries in all; at the oldest, Previous disappears.
            string oldest = app.Do("tap Previous");
            Assert.Contains("  * Status | Discharged", oldest);
            Assert.DoesNotContain("Previous", oldest);
            Assert.Contains("  * Status | In Yard", app.Do("tap Next"));
            // Two steps forward lands back on the newest entry, where Next is hidden again.
            Assert.DoesNotContain("Next", app.Do("tap Next"));

            // A new lookup starts fresh for that container; the walk from TGHU8812345 is not
            // carried over, and MSCU5500017 shows neither button.
            string other = app.Do("tap Previous", "type Container Number = MSCU5500017", "enter Container Number");
            Assert.Contains("  * Remarks | X-Ray scheduled", other);
            Assert.DoesNotContain("Previous", other);
            Assert.DoesNotContain("Next", other);
        }

        [Fact]
        public void BrokerPreEntryCheckListsTheChecksOneALine()
        {
            using var app = new Session();
            string checks = app.Do("tap Broker Pre Entry Check", "type Container Number = TGHU8812345", "enter Container Number");
            // Each check is its own line after the container number, in this order.
            Assert.Contains("TGHU8812345\nNo BOC hold\nArrastre paid (OR 7710023)\nStorage unpaid since 2026-12-09\nCustoms release: pending\n", checks);
        }

        [Fact]
        public void EmptyQuotaBoardColoursEachQuotaByItsVariance()
        {
            using var app = new Session();
            string board = app.Do("tap Empty Quota Board", "tap Load/Refresh");
            Assert.Contains("  * Blue Ocean Lines 20ft | Empty Status | Double Handling | (Green) | (Yellow)", board);
            // Each quota shows two colours, in the order of the Empty Status and Double Handling
            // labels.
            Assert.Contains("  * Blue Ocean Lines 40ft | Empty Status | Double Handling | (Red) | (Green)", board);
            // The threshold lock turns both red whatever the variance.
            Assert.Contains("  * Coral Sea Shipping 20ft | Empty Status | Double Handling | (Red) | (Red)", board);
        }

        [Fact]
        public void VesselScheduleListsTheRangeAndOpensDetails()
        {
            using var app = new Session();
            string list = app.Do("tap Vessel Schedule", "date dateFrom = 2026-12-11", "date dateTo = 2026-12-20", "tap Load List");
            Assert.Contains("  * MV SULU STAR | Blue Ocean Lines | REG-2026-0412 | Status | Working", list);
            Assert.Contains("  * MV CORAL QUEEN | Coral Sea Shipping | REG-2026-0450 | Status | Expected", list);
            // MV BATANGAS PRIDE is not listed for this range.
            Assert.DoesNotContain("MV BATANGAS PRIDE", list);

            string details = app.Do("tap MV CORAL QUEEN");
            Assert.Contains("Vessel Details\nBack\nVessel Name\nMV CORAL QUEEN\nVessel Operator\nCoral Sea Shipping\nRegistry Number\nREG-2026-0450\n", details);
            Assert.Contains("  * Berth | 5", details);
            // Back returns to the list as it was loaded, without tapping Load List again.
            Assert.Contains("  * MV SULU STAR | Blue Ocean Lines", app.Do("tap Back"));

            Assert.Contains("No record found!", app.Do("date dateFrom = 2026-12-22", "date dateTo = 2026-12-31", "tap Load List"));
        }

        [Fact]
        public void TruckStatusShowsThePlatesTransaction()
        {
            using var app = new Session();
            app.LogIn("msantos", "Quay-4417");
            // The plate is typed in lower case and still found.
            string truck = app.Do("tap Operational Inquiry", "tap Truck Status", "type Plate Number = nbc 1234", "enter Plate Number");
            Assert.Contains("  * Trucking Company | Northbay Haulers", truck);
            Assert.Contains("  * Status | Inside terminal, at yard A-12", truck);
            Assert.Contains("No record found!", app.Do("type Plate Number = ABC 0000", "enter Plate Number"));
        }

        [Fact]
        public void DemurrageInquiryShowsTheValidity()
        {
            using var app = new Session();
            app.LogIn("msantos", "Quay-4417");
            string rows = app.Do("tap Operational Inquiry", "tap Demurrage Inquiry", "type Container Number = TGHU8812345", "enter Container Number");
            Assert.Contains("  * Plate Number | NBC 1234", rows);
            Assert.Contains("  * Current Validity Date | 2026-12-18", rows);
        }

        [Fact]
        public void DemurrageValidityIsStoredOnlyWhenConfirmed()
        {
            using var app = new Session();
            app.LogIn();
            string found = app.Do("tap Operational Inquiry", "tap Demurrage Validity", "type Container Number = TGHU8812345", "enter Container Number");
            Assert.Contains("[Plate Number: NBC 1234]", found);
            // Looking up a container fills the editable plate field and the validity date picker
            // from the stored record.
            Assert.Contains("<dateValidity: 2026-12-18>", found);

            app.Do("type Plate Number = xyz 987", "date dateValidity = 2026-12-24", "tap Save/Update");
            // Save/Update only asks for confirmation; nothing is stored before Confirm.
            Assert.Contains("[confirm] Demurrage Validity: Are you sure you want to update the Demurrage Validity?", app.Screen);
            // After Cancel, the lookup still returns NBC 1234, and the field shows it again in
            // place of the typed XYZ 987.
            Assert.Contains("  * Plate Number | NBC 1234", app.Do("tap Cancel", "enter Container Number"));
            Assert.Contains("[Plate Number: NBC 1234]", app.Screen);

            // An update that cannot reach the server says so.
            string host = VelriVan.App.MobilePortHost;
            // Points the shared host at a local port where the update is expected to fail, and
            // restores it right after. The assembly turns off parallel tests, so no other test
            // sees the change.
            VelriVan.App.MobilePortHost = "http://127.0.0.1:9";
            Assert.Contains("[alert] Demurrage Validity: Something went wrong, please try again.", app.Do("tap Save/Update", "tap Confirm"));
            VelriVan.App.MobilePortHost = host;

            // The fields are typed again before the real update is confirmed against the restored
            // host.
            app.Do("tap OK", "type Plate Number = xyz 987", "date dateValidity = 2026-12-24", "tap Save/Update", "tap Confirm");
            // The plate field is emptied before the lookup, so XYZ 987 in it can only come from
            // the stored record, which holds it in upper case.
            string stored = app.Do("type Plate Number = ", "enter Container Number");
            Assert.Contains("[Plate Number: XYZ 987]", stored);
            Assert.Contains("<dateValidity: 2026-12-24>", stored);
            Assert.Contains("  * Current Validity Date | 2026-12-24", stored);
        }
    }
}
