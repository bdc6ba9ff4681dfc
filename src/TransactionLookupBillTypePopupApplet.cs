/*
 * Lets the user pick bill types whose name starts with a given text. InitView stores the text in
 * state and opens the modal page. When the page first loads, InitialLoad reads that text back,
 * loads the ACTIVE bill types and copies them into a two-column table for the grid. OnClickSelect
 * closes the popup and hands the grid's selection to whoever opened it.
 */
using System.Data;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;

namespace Welririx.Billing
{
    /// <summary>
    /// Modal child applet that lists the active bill types whose name starts with the text that
    /// InitView gets, and closes with the grid's GridState.
    /// </summary>
    public class TransactionLookupBillTypePopupApplet : ChildVisualApplet
    {
        private const string m_BILLTYPESMoniker = "Welririx.Billing.BillTypeCollection";
        private const string m_BILLTYPESGrid = "gdBillTypes";
        private const string m_SVBillType = "BillType";
        private const int m_Height = 300;
        private const int m_Width = 400;

        protected override string PageUrl { get { return PagePath + "/TransactionLookupBillTypePopup.aspx"; } }

        public override Result InitView(object p_BillType)
        {
            // Saved before the window opens, because InitialLoad reads the text later from state,
            // not from this argument.
            SaveStateValue(m_SVBillType, p_BillType);
            return OpenModalWindow(PageUrl, m_Width, m_Height, "Bill Type Lookup");
        }

        protected override Result InitialLoad()
        {
            Result theResult = Result.Success;
            theResult += base.InitialLoad();
            IBillTypeCollection billTypes = NewComponent(m_BILLTYPESMoniker, CurrentUser) as IBillTypeCollection;
            Grid billTypesGrid = FindControl(m_BILLTYPESGrid) as Grid;
            if (billTypes != null && billTypesGrid != null)
            {
                // A NoDataFound from an empty match is combined into the result, but the empty
                // table is still bound, so the grid shows no rows.
                theResult += billTypes.LoadBillTypes(Converter.CastToString(GetStateValue(m_SVBillType)), "ACTIVE");
                DataTable dtBillTypes = new DataTable("BillTypes");
                dtBillTypes.Columns.Add("BillTypeKey", typeof(int));
                dtBillTypes.Columns.Add("BillType", typeof(string));
                for (int i = 0; i < billTypes.Count; i++)
                {
                    // The collection's indexer returns object, hence the cast.
                    IBillType billType = (IBillType)billTypes[i];
                    dtBillTypes.Rows.Add(billType.BillTypeKey, billType.BillType);
                }
                theResult += billTypesGrid.AddData(dtBillTypes);
            }
            else
                theResult += new Result(this, 0, ResultSeverity.Error, "Null BillTypeCollection or grid gdBillTypes in InitialLoad().");
            return theResult;
        }

        public Result OnClickSelect()
        {
            // Passes the grid's current value as the close argument, so the opener reads the
            // chosen bill types from it.
            return CloseModalView(GetControlValueContaining(m_BILLTYPESGrid));
        }
    }
}
