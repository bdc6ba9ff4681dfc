/*
 * Drives the apply-deposits-run task page from end to end. Each test opens the task with a
 * condition built from m_CONDITION, then posts back the hosted applet's boxes and reads the page.
 * Opening fills the boxes from the condition XML and shows the bill type by name. Saving writes
 * the boxes back as XML into the condition box, with the bill type as its key, or shows a message
 * and leaves that box as it was.
 */
using System.Text.RegularExpressions;
using Xunit;

namespace Welririx.Billing.Tests
{
    [Collection("Site")]
    public class ApplyDepositsRunTests
    {
        /// <summary>
        /// {0} takes the bill type key; ApplicationTarget 2 shows as Account, and Account choices
        /// saved as Bill come back as 1.
        /// </summary>
        private const string m_CONDITION = "<ApplyDepositsRunTaskCondition><ApplicationTarget>2</ApplicationTarget><BillType>{0}</BillType><BillingCycle>TC1</BillingCycle>"
            + "<AccountArea>TA1</AccountArea><AccountClass>TK1</AccountClass><Group>TG1</Group><SubGroup>TS1</SubGroup></ApplyDepositsRunTaskCondition>";

        public ApplyDepositsRunTests(Site p_Site)
        {
            // xUnit makes a new instance for each test, so these rows are inserted again each
            // time, and INSERT OR IGNORE lets the repeats pass. Types 203 and 213 are inactive,
            // for the tests that need a type the applet refuses or leaves out.
            p_Site.Execute("INSERT OR IGNORE INTO Cycle VALUES ('TC1'), ('TC2'); INSERT OR IGNORE INTO Area VALUES ('TA1'), ('TA2'); INSERT OR IGNORE INTO Class VALUES ('TK1');"
                + "INSERT OR IGNORE INTO AccountGroup VALUES ('TG1'); INSERT OR IGNORE INTO SubGroup VALUES ('TS1');"
                + "INSERT OR IGNORE INTO BillType VALUES (201, 'Task Residential', 'ACTIVE'), (202, 'Task Commercial', 'ACTIVE'), (203, 'Task Closed', 'INACTIVE'),"
                + "(211, 'Lookup Alpha', 'ACTIVE'), (212, 'Lookup Beta', 'ACTIVE'), (213, 'Lookup Gamma', 'INACTIVE')");
        }

        private static Browser OpenTask(int p_iBillTypeKey)
        {
            // Loads the empty task page, then posts the condition together with the Open button,
            // which creates the applet and fills it from that XML.
            return new Browser().Get("Task.axd?applet=Welririx.Billing.ApplyDepositsRunTaskManagerApplet").Post("condition", string.Format(m_CONDITION, p_iBillTypeKey), "open", "Open");
        }

        private static string Element(Browser p_Page, string p_sName)
        {
            // A self-closing element such as <AccountClass /> matches the second alternative,
            // whose group 1 is empty, so a blanked box reads as "".
            return Regex.Match(p_Page.Value("condition"), "<" + p_sName + ">(.*?)</" + p_sName + ">|<" + p_sName + " />").Groups[1].Value;
        }

        [Fact]
        public void OpenShowsTheConditionWithTheBillTypeByName()
        {
            Browser task = OpenTask(201);

            Assert.Equal("Account", task.Value("applet_ddApplyDepositsTo"));
            Assert.Equal("Task Residential", task.Value("applet_ebBillType"));
            Assert.Equal("TC1", task.Value("applet_ebBillingCycle"));
            Assert.Equal("TA1", task.Value("applet_ebAccountArea"));
            Assert.Equal("TK1", task.Value("applet_ebAccountClass"));
            Assert.Equal("TG1", task.Value("applet_ebGroup"));
            Assert.Equal("TS1", task.Value("applet_ebSubGroup"));
        }

        [Fact]
        public void SaveGivesBackTheEditedConditionWithTheBillTypeKey()
        {
            // The hosted control has the ID applet, so its boxes post as applet$… and render as
            // applet_…. The name Task Commercial must come back as key 202, while Group, which is
            // not posted, keeps TG1.
            Browser task = OpenTask(201).Post("save", "Save", "applet$ddApplyDepositsTo", "Bill", "applet$ebBillType", "Task Commercial",
                "applet$ebAccountArea", "TA2", "applet$ebBillingCycle", "TC2", "applet$ebAccountClass", "");

            Assert.Equal("1", Element(task, "ApplicationTarget"));
            Assert.Equal("202", Element(task, "BillType"));
            Assert.Equal("TA2", Element(task, "AccountArea"));
            Assert.Equal("TC2", Element(task, "BillingCycle"));
            Assert.Equal("", Element(task, "AccountClass"));
            Assert.Equal("TG1", Element(task, "Group"));
        }

        /// <summary>
        /// Task Closed exists but is inactive, so it is refused like the entries that match
        /// nothing.
        /// </summary>
        [Theory]
        [InlineData("applet$ebBillType", "Task Closed", "INVALIDBillType")]
        [InlineData("applet$ebAccountArea", "NOAREA", "InvalidAccountArea")]
        [InlineData("applet$ebAccountClass", "NOCLASS", "InvalidAccountClass")]
        [InlineData("applet$ebGroup", "NOGROUP", "InvalidGroup")]
        [InlineData("applet$ebSubGroup", "NOSUBGROUP", "InvalidSubGroup")]
        [InlineData("applet$ebBillingCycle", "NOCYCLE", "InvalidBillingCycle")]
        public void AnUnknownEntryGivesItsMessageAndSavesNothing(string p_sBox, string p_sEntry, string p_sMessage)
        {
            // Only one box changes; the condition box must still hold the opened XML, since Save
            // writes it only when no message came back.
            Browser task = OpenTask(201).Post("save", "Save", p_sBox, p_sEntry);

            Assert.Contains("<div class=\"message\">" + p_sMessage + "</div>", task.Html);
            Assert.Equal(string.Format(m_CONDITION, 201), task.Value("condition"));
        }

        [Fact]
        public void BillTypeLookupListsTheMatchingActiveTypesAndFillsTheChosenOne()
        {
            // Raises the box's postback with the argument lookup, using "lookup" as the text to
            // match. Gamma matches too but is inactive, so only two rows come back.
            Browser task = OpenTask(201).Post("__EVENTTARGET", "applet$ebBillType", "__EVENTARGUMENT", "lookup", "applet$ebBillType", "lookup");
            Assert.Equal(new[] { "Lookup Alpha", "Lookup Beta" }, task.Rows());

            // Picks the second row, Lookup Beta, by its index. The page ends back on Task.axd with
            // the box filled and focused, and saving then carries its key, 212.
            task.Post("btnSelect", "Select", "gdBillTypes$sel", "1");
            Assert.Contains("/Task.axd", task.Url);
            Assert.Equal("Lookup Beta", task.Value("applet_ebBillType"));
            Assert.Contains("document.getElementById('applet_ebBillType').focus()", task.Html);

            task.Post("save", "Save");
            Assert.Equal("212", Element(task, "BillType"));
        }
    }
}
