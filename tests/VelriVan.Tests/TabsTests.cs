/*
 * Runs the TABS Inquiry screens as msantos. Search sets a date range and a TIN and presses enter
 * on the TIN field. Each test then checks which bookings or receipts fall in that range.
 */
using Xunit;

namespace VelriVan.Tests
{
    public class TabsTests
    {
        static Session OnTabsScreen(string screen)
        {
            var app = new Session();
            app.LogIn("msantos", "Quay-4417");
            app.Do("tap TABS Inquiry", "tap " + screen);
            return app;
        }

        static string Search(Session app, string from, string to)
        {
            // The TIN is typed last, after both dates, and enter on its field runs the search.
            return app.Do("date dateFrom = " + from, "date dateTo = " + to, "type TIN Number = 123-456-789-000", "enter TIN Number");
        }

        [Fact]
        public void TransactionsAreThoseOfTheTinInTheRange()
        {
            using var app = OnTabsScreen("TABS Transactions");
            string week = Search(app, "2026-12-01", "2026-12-07");
            Assert.Contains("  * Booking Reference | BK-100201 | Container Number | Gated In | TGHU8812345 | 2026-12-01 10:15 | Date And Time Zone | Status | 2026-12-01 09:00 | Import pick-up", week);
            Assert.DoesNotContain("BK-100245", week);
            Assert.DoesNotContain("BK-100250", week);
            // BK-100245 is outside 2026-12-01 to 2026-12-07 but inside a range ending 2026-12-09.
            Assert.Contains("BK-100245", Search(app, "2026-12-01", "2026-12-09"));
            // The TIN has nothing in November.
            Assert.Contains("No record found!", Search(app, "2026-11-01", "2026-11-30"));
        }

        [Fact]
        public void CurrentBalanceAddsUpTheReceiptBalances()
        {
            using var app = OnTabsScreen("TABS Current Balance");
            string balances = app.Do("type TIN Number = 123-456-789-000", "enter TIN Number");
            Assert.Contains("  * OR-55001 | Amount | Balance | 5000.00 | 1250.50", balances);
            Assert.Contains("  * OR-55019 | Amount | Balance | 2000.00 | 2000.00", balances);
            // The total adds the Balance column, not Amount: 1250.50 + 2000.00 = 3250.50.
            Assert.Contains("Total Available Balance\nPhp. 3250.50\n", balances);
            // A TIN with no receipts totals Php. 0, written without decimals.
            Assert.Contains("Php. 0\n", app.Do("type TIN Number = 999-999-999-000", "enter TIN Number"));
        }

        [Fact]
        public void PenaltiesListNoShowsAndLateArrivals()
        {
            using var app = OnTabsScreen("TABS Penalties");
            string penalties = Search(app, "2026-12-01", "2026-12-09");
            Assert.Contains("| BK-100250 | Container Number | Gated In | MSCU5500020 | Date And Time Zone | Status | 2026-12-03 08:00 | No show", penalties);
            Assert.Contains("| BK-100262 |", penalties);
            Assert.Contains("| Late arrival", penalties);
            // BK-100201, an ordinary pick-up in the same range, is not listed as a penalty.
            Assert.DoesNotContain("BK-100201", penalties);
        }

        [Fact]
        public void RebatesListTheTinsRebatesInTheRange()
        {
            using var app = OnTabsScreen("TABS Rebates");
            string rebates = Search(app, "2026-12-01", "2026-12-09");
            Assert.Contains("| BK-100270 | Container Number | Gated In | MSCU5500017 |", rebates);
            Assert.Contains("| Early arrival rebate", rebates);
            // Exactly one rebate row for this TIN and range.
            Assert.Equal(1, rebates.Split('\n').Count(l => l.StartsWith("  * ")));
        }
    }
}
