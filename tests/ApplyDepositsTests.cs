/*
 * Opens the apply deposits window for an account through Open.axd and checks its deposit grid,
 * running total, Save and Close. Each test seeds its own account and deposit rows straight into
 * the database under a key no other test uses, since every test in the Site collection shares one
 * database.
 */
using System.Linq;
using Xunit;

namespace Welririx.Billing.Tests
{
    [Collection("Site")]
    public class ApplyDepositsTests
    {
        private readonly Site m_Site;

        public ApplyDepositsTests(Site p_Site)
        {
            m_Site = p_Site;
        }

        private static Browser Open(string p_sKey)
        {
            return new Browser().Get("Open.axd?applet=Welririx.Billing.ApplyDepositsApplet" + (p_sKey == null ? "" : "&key=" + p_sKey));
        }

        private void AddDeposits(int p_iAccountKey, string p_sRows)
        {
            // p_sRows is SQL text for the VALUES list. The grid shows each net amount negated, so
            // -20 reads as $20.00.
            m_Site.Execute("INSERT INTO Account VALUES (" + p_iAccountKey + ", 'ACC-" + p_iAccountKey + "');"
                + "INSERT INTO DepositTransaction (AccountKey, DepositChargeKey, DepositAdjustmentKey, BillingFamily, LineItemSetup, TransactionAmount) VALUES " + p_sRows);
        }

        [Fact]
        public void OpensTheWindowForAnAccountAndRefusesAMissingKey()
        {
            AddDeposits(101, "(101, 1011, 0, 1, 'Electric Deposit', -20)");

            Browser window = Open("101");
            Assert.EndsWith("/ApplyDeposits.aspx", window.Url);
            Assert.Equal("ACC-101", window.Value("ebAccountNumber"));

            Assert.Contains("Unable to get Account Key in InitView.", Open(null).Html);
        }

        [Fact]
        public void GridNetsEachKeyAndFamilyLeavesOutZeroNetsAndListsChargesBeforeAdjustments()
        {
            AddDeposits(102, "(102, 0, 1021, 1, 'Deposit Adjustment', -10), (102, 1022, 0, 1, 'Electric Deposit', -100), (102, 1022, 0, 1, 'Electric Deposit', -25.5),"
                + "(102, 1022, 0, 3, 'Gas Deposit', -5), (102, 1023, 0, 2, 'Water Deposit', -1234.5), (102, 1024, 0, 1, 'Electric Deposit', -50), (102, 1024, 0, 1, 'Electric Deposit', 50)");

            // Charge 1022 in family 1 nets -100 + -25.5 = -125.5, shown as $125.50, and the same
            // charge in family 3 is a row of its own. Charge 1024 nets -50 + 50 = 0 and is left
            // out, while adjustment 1021, inserted first, comes last. The last column names family
            // 1 Electric, 2 Water and 3 Gas.
            Assert.Equal(new[] { "Electric Deposit #1022|$125.50|Electric", "Gas Deposit #1022|$5.00|Gas", "Water Deposit #1023|$1,234.50|Water", "Deposit Adjustment #1021|$10.00|Electric" },
                Open("102").Rows());
        }

        [Fact]
        public void SelectingRowsTotalsThemAndClearingTheGridResetsTheTotal()
        {
            AddDeposits(103, "(103, 1031, 0, 1, 'Electric Deposit', -40), (103, 1032, 0, 2, 'Water Deposit', -1000.25), (103, 0, 1031, 3, 'Deposit Adjustment', -5)");

            // Posting the grid's select event with all three rows ticked totals 40 + 1000.25 + 5 =
            // 1045.25.
            Browser window = Open("103").Post("__EVENTTARGET", "gdDeposits", "__EVENTARGUMENT", "select", "gdDeposits$sel", "0", "gdDeposits$sel", "1", "gdDeposits$sel", "2");
            Assert.Equal("1045.25", window.Value("ebDepositAmount"));

            // The clear event unticks every row and zeroes the total, even though row 0 is still
            // posted as ticked.
            window.Post("__EVENTTARGET", "gdDeposits", "__EVENTARGUMENT", "clear", "gdDeposits$sel", "0");
            Assert.Equal("0", window.Value("ebDepositAmount"));
            Assert.DoesNotContain("checked", window.Html);
        }

        [Fact]
        public void SaveAppliesTheSelectedChargesAndAdjustmentsAndCloses()
        {
            AddDeposits(104, "(104, 1041, 0, 1, 'Electric Deposit', -60), (104, 0, 1042, 2, 'Deposit Adjustment', -15), (104, 1043, 0, 1, 'Electric Deposit', -7)");

            Browser window = Open("104");
            Assert.Equal(3, window.Rows().Count);
            // Charges 1041 ($60) and 1043 ($7) are listed before adjustment 1042 ($15), so indexes
            // 0 and 2 pick 1041 and 1042, leaving 1043 as the only row on reopening.
            window.Post("btnSave", "Save", "gdDeposits$sel", "0", "gdDeposits$sel", "2");
            Assert.Contains("ApplyDepositSuccessfull", window.Html);
            Assert.Contains("This window is closed.", window.Html);

            Assert.Equal(new[] { "Electric Deposit #1043|$7.00|Electric" }, Open("104").Rows());
        }

        [Fact]
        public void CloseLeavesTheDepositsUnapplied()
        {
            AddDeposits(105, "(105, 1051, 0, 1, 'Electric Deposit', -30)");

            Assert.Contains("This window is closed.", Open("105").Post("btnClose", "Close", "gdDeposits$sel", "0").Html);
            Assert.Single(Open("105").Rows());
        }
    }
}
