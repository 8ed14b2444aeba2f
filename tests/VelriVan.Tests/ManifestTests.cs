/*
 * Drives the manifest screens as a logged-in user. Each test opens Manifest Inquiry, enters one
 * shipment's registry and bill of lading, and runs Search or Create. It then checks the rows drawn
 * for OLRS status, invoices, and the arrastre, storage and reefer proformas. Rows are matched
 * exactly as printed, with labels and values joined by " | ", so a change to a screen's layout or
 * to the server's sample figures breaks these strings.
 */
using Xunit;

namespace VelriVan.Tests
{
    public class ManifestTests
    {
        static Session OnManifestMenu()
        {
            var app = new Session();
            app.LogIn();
            app.Do("tap Manifest Inquiry");
            return app;
        }

        /// <summary>
        /// The registry is typed in lower case here, while the billing test types it in upper case,
        /// and both find the shipment. Returns the screen after the bill of lading is typed, so
        /// callers can search it for a message.
        /// </summary>
        static string Shipment(Session app, string billOfLading = "BOL778812")
        {
            return app.Do("type Registry Number = reg-2026-0412", "type Bill of Lading = " + billOfLading);
        }

        [Fact]
        public void OlrsStatusListsTheShipmentsContainersWithTheirStops()
        {
            using var app = OnManifestMenu();
            app.Do("tap BOC OLRS Status");
            Shipment(app);
            string found = app.Do("tap Search");
            Assert.Contains("  * Container Number | MSCU5500017 | Location | Manila | Duty Stop | Special Stop | N | N | XRAY Hold | Red Examination | Y | N", found);
            Assert.Contains("  * Container Number | MSCU5500020 | Location | Manila | Duty Stop | Special Stop | Y | N |", found);
            // Exactly three container rows, counted by their leading marker, so an extra or
            // missing container fails here even if the two rows above still match.
            Assert.Equal(3, found.Split('\n').Count(l => l.StartsWith("  * Container Number")));

            // Only the voyage year changes, yet the same shipment is no longer found, so the
            // search filters on that field as well.
            Assert.Contains("No record found!", app.Do("type Voyage Year = 2025", "tap Search"));
        }

        [Fact]
        public void BillingInquiryListsInvoicesAndOpensTheirDetails()
        {
            using var app = OnManifestMenu();
            string list = app.Do("tap Billing Inquiry", "type Registry Number = REG-2026-0412", "type Bill of Lading / Permit Number = BOL778812", "tap Search");
            // The row prints its labels first and then their values: 2026-12-11 lines up under
            // Storage Begin/Valid Until and PAID under Invoice Status.
            Assert.Contains("  * Invoice Number | AR0009001 | Storage Begin/Valid Until | Invoice Status | 2026-12-11 | PAID", list);
            Assert.Contains("  * Invoice Number | RF0009002 |", list);

            string arrastre = app.Do("tap AR0009001");
            Assert.Contains("AR0009001\nBack\nConsignee\nLuzon Agri Traders\nBroker Name\nPacific Brokerage Corp.\nInvoice Amount\n6201.00\n", arrastre);
            // The 20-footer line is 1500.50 × 2 = 3001.00, which is part of the 6201.00 invoice
            // amount above.
            Assert.Contains("  * Service Description | ARRASTRE 20 FOOTER | Tariff Rate | Number of Days | 1500.50 | 1 | Quantity/Volume | Size | 2 | 20 | Service Amount | 3001.00", arrastre);

            string reefer = app.Do("tap Back", "tap RF0009002");
            Assert.Contains("Invoice Amount\n4560.00\n", reefer);
            Assert.Contains("| Tariff Rate | Total Hours | 95.00 | 48 |", reefer);
            Assert.Contains("Invoice Inquiry", app.Do("tap Back"));
        }

        [Fact]
        public void ArrastreProformaChargesEachSizeAndAddsVatWhenAsked()
        {
            using var app = OnManifestMenu();
            app.Do("tap Import Proforma", "tap Arrastre");
            Shipment(app);
            string plain = app.Do("tap Create");
            Assert.Contains("Service Charges\nContainer List\n", plain);
            Assert.Contains("  * Gross Amount | 6201.00\n  * VAT Amount | 0.00\n  * Invoice Amount | 6201.00", plain);
            // Toggling VAT and creating again adds 12% of the gross: 6201.00 × 0.12 = 744.12, for
            // an invoice of 6945.12.
            Assert.Contains("  * VAT Amount | 744.12\n  * Invoice Amount | 6945.12", app.Do("toggle with VAT?", "tap Create"));

            string charges = app.Do("tap Service Charges");
            Assert.Contains("  * Service Description | ARRASTRE 20 FOOTER | Quantity/Volume | 2 | Tariff Rate | Unit Code | 1500.50 | 20 | Service Amount | 3001.00", charges);
            // The arrastre line charges two 20-foot units together and names no container;
            // containers have their own list.
            Assert.DoesNotContain("Container Number", charges);

            string containers = app.Do("tap Back", "tap Container List");
            Assert.Contains("  * Container Number | TGHU8812345 | Commodity | Frozen fish | ISO Code | 45R1", containers);
            Assert.Contains("Arrastre Proforma", app.Do("tap Back"));

            // Shipment's screen and Create's screen are joined, so the message passes whichever of
            // the two shows it.
            Assert.Contains("No record found for Bill of Lading BOL000.", Shipment(app, "BOL000") + app.Do("tap Create"));
            string cleared = app.Do("tap Clear");
            // Clear empties both fields, switches VAT back off and removes the results.
            Assert.Contains("[Registry Number: ]\n[Bill of Lading: ]\n", cleared);
            Assert.Contains("<with VAT?: off>", cleared);
            Assert.DoesNotContain("Service Charges", cleared);
        }

        [Fact]
        public void StorageProformaChargesTheDaysUpToTheValidityDate()
        {
            using var app = OnManifestMenu();
            app.Do("tap Import Proforma", "tap Storage");
            Shipment(app);
            string figures = app.Do("date dateValidity = 2026-12-15", "tap Create");
            Assert.Contains("  * Validity Date | 2026-12-15", figures);
            // Only the 40-footer storage line is checked below: 4 days at 500.00 is 2000.00 of the
            // 3500.00 gross.
            Assert.Contains("  * Gross Amount | 3500.00", figures);

            string charges = app.Do("tap Service Charges");
            Assert.Contains("  * Service Description | STORAGE 40 FOOTER | Container Number | TGHU8812345 | Quantity/Volume | No. of Days | 1 | 4 | Tariff Rate | 500.00 | Service Amount | 2000.00", charges);
            Assert.DoesNotContain("Plug In", charges);
        }

        [Fact]
        public void ReeferProformaChargesTheHoursPluggedIn()
        {
            using var app = OnManifestMenu();
            app.Do("tap Import Proforma", "tap Reefer");
            Shipment(app);
            Assert.Contains("  * Gross Amount | 12445.00", app.Do("date dateValidity = 2026-12-15", "tap Create"));

            string charges = app.Do("tap Service Charges");
            // Still plugged in: up to the validity date; unplugged: up to the plug-out.
            Assert.Contains("| TGHU8812345 | Quantity/Volume | Total Hours | 1 | 112 | Tariff Rate | Unit Code | 95.00 | 40 | Service Amount | 10640.00 | Plug In | 2026-12-10 08:00 | Plug Out", charges);
            // For the row above: 2026-12-10 08:00 to the start of 2026-12-15 is 4 days and 16
            // hours, or 112 hours, and 112 × 95.00 = 10640.00. MSCU5500020 counts 19 hours up to
            // its plug-out; 19 × 95.00 would be 1805.00, which with 10640.00 makes the 12445.00
            // gross.
            Assert.Contains("| MSCU5500020 | Quantity/Volume | Total Hours | 1 | 19 |", charges);
            Assert.Contains("| Plug Out | 2026-12-12 04:30", charges);
            // MSCU5500017 belongs to the shipment in the OLRS list but has no reefer line.
            Assert.DoesNotContain("MSCU5500017", charges);
        }
    }
}
