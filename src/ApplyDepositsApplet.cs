/*
 * Lets a user apply an account's unapplied deposit charges and adjustments from a modal grid.
 * InitView saves the account key in state and opens ApplyDeposits.aspx. SetDefaultValues registers
 * an Account component in CompList, and InitialLoad then loads that account by the saved key,
 * shows its number and fills the grid with one row per deposit key and billing family whose
 * transactions sum to a nonzero amount. Selecting rows writes the total of their shown amounts to
 * the deposit amount box. Save applies each selected row as a charge or an adjustment, stops at
 * the first failure, then shows a message and closes the window.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using System.Data;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.UI;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.Utility;
using Welririx.Common.BusinessComponents;
using Welririx.Billing.CMSBusinessComponents;

namespace Welririx.Billing
{
    public class ApplyDepositsApplet : ChildVisualApplet
    {
        /// <summary>
        /// CompList ID and creation moniker of the Account component that SetDefaultValues adds and
        /// RenderApplyDepositsPage reads back.
        /// </summary>
        private const string m_ACCOUNT = "Account";
        private const string m_ACCOUNT_Moniker = "Welririx.Billing.Account";
        /// <summary>
        /// Column names in the table that GetAccountUnappliedDepositsDetails fills; each key column
        /// is passed in turn as filterColumn to GetUnappliedDepositsDetails.
        /// </summary>
        private const string m_DEPOSITCHARGEKEY = "DepositChargeKey";
        private const string m_DEPOSITADJUSTMENTKEY = "DepositAdjustmentKey";
        private const string m_BILLINGFAMILY = "BillingFamily";
        private const string m_LINEITEMSETUP = "LineItemSetup";

        /// <summary>
        /// IDs of controls declared on ApplyDeposits.aspx, found through the Containing lookups and
        /// FindControl.
        /// </summary>
        private const string m_APPLYDEPOSITSGrid          = "gdDeposits";
        private const string m_ACCOUNTNUMBEREditBox        = "ebAccountNumber";
        private const string m_DEPOSITAMOUNTEditBox = "ebDepositAmount";
        private const string m_APPLYDEPOSITSPage = "ApplyDeposits.aspx";
        /// <summary>
        /// Width and height passed to OpenModalWindow in InitView.
        /// </summary>
        private const int m_Height = 380;
        private const int m_Width = 604;
        /// <summary>
        /// State key for the account key: InitView saves it, RenderApplyDepositsPage reads it and
        /// CleanUpStateSettings removes it.
        /// </summary>
        private const string m_SVAccountKey = "AccountKey";

        protected override string PageUrl { get { return PagePath + "/" + m_APPLYDEPOSITSPage; } }

        /// <summary>
        /// Codes attached to the error Results below; NOTFOUNDControl is also used when the grid
        /// state is null.
        /// </summary>
        public struct ResultCodesApplet 
	    {
		    	public const long NOTFOUNDControl   = 0;
                public const long NULLComponent = 1;
                public const long FAILEDLoad = 2;
                public const long FAILEDOperation = 3;
	    }

        public ApplyDepositsApplet()
            : base()
        {
        }

        #region Overrides
        /// <summary>
        /// Adds the Account component only if the base defaults succeed and NewComponent returns an
        /// IAccount. If none is added, this method still succeeds and RenderApplyDepositsPage later
        /// reports NULLComponent.
        /// </summary>
        protected override Result SetDefaultValues()
        {
            Result theResult = Result.Success;
            theResult += base.SetDefaultValues();
            if (theResult.IsSuccess)
            {
                IAccount accountObj = NewComponent(m_ACCOUNT_Moniker, CurrentUser) as IAccount;
                if (accountObj != null)
                    CompList.Add(accountObj, m_ACCOUNT);
            }
            return theResult;
        }
        /// <summary>
        /// Removes the saved account key along with the base state, so a later InitView starts
        /// without the previous account.
        /// </summary>
        protected override void CleanUpStateSettings()
        {
            base.CleanUpStateSettings();
            ClearStateValue(m_SVAccountKey);
        }
        /// <summary>
        /// Opens the modal page only when CurrentUser.HasAccess(35650) is true and a key is given.
        /// Without access it returns Success and does nothing, and a null key replaces the result
        /// with a FAILEDOperation error.
        /// </summary>
        public override Result InitView(object p_AccountKey)
        {
            Result theResult = Result.Success;

            if (CurrentUser.HasAccess(35650))
            {
                if (p_AccountKey != null)
                {
                    // The key must be in state before the window opens, because
                    // RenderApplyDepositsPage reads it from there when the page loads.
                    SaveStateValue(m_SVAccountKey, p_AccountKey);
                    theResult += OpenModalWindow(PageUrl, m_Width, m_Height, "Apply Deposit");
                }
                else
                    theResult = new Result(ResultCodesApplet.FAILEDOperation, ResultSeverity.Error, "Unable to get Account Key in InitView.");
            }

            return theResult;
        }
        /// <summary>
        /// Skips rendering when the base load fails, so that failure is returned without touching
        /// the controls.
        /// </summary>
        protected override Result InitialLoad()
        {
            Result theResult = Result.Success;
            theResult += base.InitialLoad();
            if (theResult.IsSuccess)
            {
                theResult += RenderApplyDepositsPage();
            }
            return theResult;
        }

        #endregion
        #region Event Handler

        /// <summary>
        /// Resets the deposit amount box to NullDefault.DecimalDefault.
        /// </summary>
        public Result OnClearGrid()
        {
            return SetControlValueContaining(m_DEPOSITAMOUNTEditBox, NullDefault.DecimalDefault);
        }

        /// <summary>
        /// Recomputes the total from the whole current selection on each call instead of adding to
        /// the previous value.
        /// </summary>
        public Result OnSelectGridRows()
        {
            Result theResult = Result.Success;
            GridState applyDepositsGrid = GetControlValueContaining(m_APPLYDEPOSITSGrid) as GridState;
            IList<string> countedRowKeys = new List<string>();
            if (applyDepositsGrid != null)
            {
                int depositChargeOrAdjustmentKey;
                // With no selected rows the box is set to NullDefault.DoubleDefault.
                double totalDepositSelectedAmount = NullDefault.DoubleDefault;
                if (applyDepositsGrid.SelectedRows.Count > 0)
                {
                    foreach (GridState.GridRow row in applyDepositsGrid.SelectedRows)
                    {
                        // A row selected twice is counted once, so the total is not doubled. The adjustment
                        // flag is part of the key, as a charge and an adjustment can have the same key.
                        depositChargeOrAdjustmentKey = Converter.ConvertToInt32(row.Cells["gcDepositChargeOrAdjustmentKey"].Value);
                        // GetUnappliedDepositsDetails sets the flag to true only for adjustment
                        // rows and leaves it unset for charge rows, so the two kinds get different
                        // prefixes.
                        string selectedRowKey = Converter.CastToString(row.Cells["gcAdjustmentFlag"].Value) + depositChargeOrAdjustmentKey;
                        if (!countedRowKeys.Contains(selectedRowKey))
                        {
                            countedRowKeys.Add(selectedRowKey);
                            // gcAmount holds a currency string such as "$25.00" built in
                            // GetUnappliedDepositsDetails. Substring(1) drops the leading dollar
                            // sign so that "25.00" is parsed and added. The strings hold absolute
                            // values, so the total is a sum of magnitudes.
                            totalDepositSelectedAmount += Converter.CastToDouble(Converter.CastToString(row.Cells["gcAmount"].Value).Substring(1));
                        }
                    }
                }
                theResult += SetControlValueContaining(m_DEPOSITAMOUNTEditBox, totalDepositSelectedAmount);
            }
            else
                theResult += new Result(this, ResultCodesApplet.NOTFOUNDControl, ResultSeverity.Error, "NULL component GridState in OnSelectGridRows().");
           return theResult;
        }
        /// <summary>
        /// Routes each selected row by its adjustment flag and stops at the first failed row; rows
        /// applied before it are not undone here. With no selected rows the result stays Success,
        /// so the success message still shows and the window closes.
        /// </summary>
        public Result OnClickSave()
        {
            Result theResult = Result.Success;
            GridState applyDepositsGrid = GetControlValueContaining(m_APPLYDEPOSITSGrid) as GridState;
            if (applyDepositsGrid != null)
            {
                if (applyDepositsGrid.SelectedRows.Count > 0)
                {
                    foreach (GridState.GridRow row in applyDepositsGrid.SelectedRows)
                    {
                        if (Converter.StringToBoolean(Converter.CastToString(row.Cells["gcAdjustmentFlag"].Value)))
                            theResult += ApplyDepositAdjustment(Converter.CastToInt(row.Cells["gcDepositChargeOrAdjustmentKey"].Value));
                        else
                            theResult += ApplyDepositCharge(Converter.CastToInt(row.Cells["gcDepositChargeOrAdjustmentKey"].Value));
                        if (theResult.HasFailed)
                            break;
                    }
                }
                if (theResult.IsSuccess)
                {
                    DisplayMessage("ApplyDepositSuccessfull");
                    // Reached only when every selected row was applied without a failure.
                    CloseModalView(true);
                }
            }
            else
                theResult += new Result(this, ResultCodesApplet.NOTFOUNDControl, ResultSeverity.Error, "NULL GridState component in OnClickSave().");
            return theResult;
        }

        #endregion

        /// <summary>
        /// Loads the charge, asks for its unapplied amount and applies that amount only when it is
        /// negative, passing its magnitude. An unapplied amount of -150.00 calls ApplyDeposits(key,
        /// 150.00, false), while zero or a positive amount applies nothing. A failed load still
        /// runs the query but skips the apply.
        /// </summary>
        private Result ApplyDepositCharge(int depositChargeKey)
        {
            Result theResult = Result.Success;
            IDepositCharge depositCharge = NewComponent<IDepositCharge>(CurrentUser);
            depositCharge.DepositChargeKey = depositChargeKey;
            theResult += depositCharge.LoadByKey();
            decimal unAppliedAmount = NullDefault.DecimalDefault;
            theResult += depositCharge.GetUnAppliedDepositChargeAmount(depositChargeKey, ref unAppliedAmount);
            if (theResult.IsSuccess && unAppliedAmount < 0)
                theResult += depositCharge.ApplyDeposits(depositChargeKey, -unAppliedAmount, false);
            return theResult;
        }
        /// <summary>
        /// Same steps as ApplyDepositCharge for an adjustment, calling the adjustment component's
        /// GetUnAppliedDepositChargeAmount and ApplyDeposits with the adjustment key.
        /// </summary>
        private Result ApplyDepositAdjustment(int depositAdjustmentKey)
        {
            Result theResult = Result.Success;
            IDepositAdjustment depositAdjustment = NewComponent<IDepositAdjustment>(CurrentUser);
            depositAdjustment.DepositAdjustmentKey = depositAdjustmentKey;
            theResult += depositAdjustment.LoadByKey();
            decimal unAppliedAmount = NullDefault.DecimalDefault;
            theResult += depositAdjustment.GetUnAppliedDepositChargeAmount(depositAdjustmentKey, ref unAppliedAmount);
            if (theResult.IsSuccess && unAppliedAmount < 0)
                theResult += depositAdjustment.ApplyDeposits(depositAdjustmentKey, -unAppliedAmount, false);
            return theResult;
        }
        /// <summary>
        /// Loads the Account by the key saved in InitView and writes its number to the account box.
        /// The grid is filled only if that write succeeded. A failed load adds FAILEDLoad, and a
        /// missing component adds NULLComponent.
        /// </summary>
        private Result RenderApplyDepositsPage()
        {
            Result theResult = Result.Success;
            IAccount accountObj = CompList.GetByID(m_ACCOUNT) as IAccount;
            if (accountObj != null)
            {
                accountObj.AccountKey = Converter.CastToInt(GetStateValue(m_SVAccountKey));
                theResult += accountObj.LoadByKey();
                if (theResult.IsSuccess)
                {
                    theResult += SetControlValueContaining(m_ACCOUNTNUMBEREditBox, accountObj.Number);
                    if (theResult.IsSuccess)
                        theResult += PopulateDepositsGrid(accountObj);
                }
                else
                    theResult += new Result(this, ResultCodesApplet.FAILEDLoad, ResultSeverity.Error, "Unable to load Account object in RenderApplyDepositsPage()");
            }
            else
                theResult += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Null object Account in Complist in RenderApplyDepositsPage()");
                    
            return theResult;
        }
        /// <summary>
        /// Builds the grid table from the account's unapplied deposit transactions, charges first
        /// and then adjustments, so charge rows come before adjustment rows. A failed query or an
        /// empty result leaves the grid unfilled without adding an error. The grid gets data only
        /// if some key has a nonzero sum.
        /// </summary>
        private Result PopulateDepositsGrid(IAccount p_objAccount)
        {
            Result theResult = Result.Success;
            DataTable dtDeposits = new DataTable("Deposits");
            theResult += p_objAccount.GetAccountUnappliedDepositsDetails(ref dtDeposits);
            if (theResult.IsSuccess && dtDeposits != null && dtDeposits.Rows.Count > NullDefault.IntDefault)
            {
                DataTable dtDepositsDetails = InitializedtDepositsDetails();
                theResult += GetUnappliedDepositsDetails(dtDeposits, ref dtDepositsDetails, m_DEPOSITCHARGEKEY);
                theResult += GetUnappliedDepositsDetails(dtDeposits, ref dtDepositsDetails, m_DEPOSITADJUSTMENTKEY);
                if (dtDepositsDetails.Rows.Count > NullDefault.IntDefault)
                {
                    Grid applyDeposits = FindControl(m_APPLYDEPOSITSGrid) as Grid;
                    if (applyDeposits != null)
                        theResult += applyDeposits.AddData(dtDepositsDetails);
                    else
                        theResult += new Result(this, ResultCodesApplet.NOTFOUNDControl, ResultSeverity.Error, "Grid control gdDepositsnot found in PopulateDepositsGrid().");
                }
            }
            return theResult;
        }
        /// <summary>
        /// Column names match the grid cells read by name in OnSelectGridRows and OnClickSave;
        /// gcAmount is text so it can hold the formatted currency.
        /// </summary>
        private DataTable InitializedtDepositsDetails()
        {
            DataTable dtDepositsDetails = new DataTable("DepositsDetails");
            dtDepositsDetails.Columns.Add("gcDepositChargeOrAdjustmentKey", typeof(Int32));
            dtDepositsDetails.Columns.Add("gcDepositLineItem", typeof(string));
            dtDepositsDetails.Columns.Add("gcAmount", typeof(string));
            dtDepositsDetails.Columns.Add("gcBillingFamily", typeof(string));
            dtDepositsDetails.Columns.Add("gcAdjustmentFlag", typeof(bool));
            return dtDepositsDetails;
        }
        /// <summary>
        /// Groups the transactions by filterColumn and billing family and sums TransactionAmount
        /// per group. It appends one detail row for each group with a nonzero sum, using the line
        /// item of the group's last matching row.
        /// </summary>
        private Result GetUnappliedDepositsDetails(DataTable p_dtDeposits, ref DataTable dtDepositsDetails, string filterColumn)
        {
            Result theResult = Result.Success;
            object calcAmount = null;
            string filter = NullDefault.StringDefault;
            DataView view = p_dtDeposits.DefaultView;
            bool distinct = true;
            // ToTable with distinct set to true yields each key and billing family pair once.
            // Charge 12 in family 1 with transactions 100 and -40 becomes one pair, later shown as
            // $60.00.
            DataTable unappliedDepositChargesOrAdjustments = view.ToTable(distinct, new string[] { filterColumn, m_BILLINGFAMILY });
            foreach (DataRow row in unappliedDepositChargesOrAdjustments.Rows)
            {
                filter = filterColumn + "  = " + Converter.CastToString(row[filterColumn]);
                // For key 12 and family 1 the filter reads "DepositChargeKey  = 12 AND
                // DepositChargeKey > 1 AND BillingFamily = 1". The > 1 term makes pairs with key 0
                // or 1 match no rows, so those pairs get no grid row.
                filter += " AND " + filterColumn + " > 1 AND BillingFamily = " + Converter.CastToString(row[m_BILLINGFAMILY]);
                DataRow[] foundRows = p_dtDeposits.Select(filter);
                string lineItemDescription = NullDefault.StringDefault;
                if (foundRows.Length > NullDefault.IntDefault)
                {
                    // The sum uses the same filter, so it covers the same rows as foundRows.
                    calcAmount = p_dtDeposits.Compute("Sum( TransactionAmount )", filter);
                    lineItemDescription = Converter.CastToString(foundRows[foundRows.Length-1][m_LINEITEMSETUP]);
                    // Groups that net to zero are skipped. The shown amount is the absolute value,
                    // so a sum of -60 appears as $60.00.
                    if(Math.Abs(Converter.CastToDouble(calcAmount)) > NullDefault.DoubleDefault)
                    {
                        DataRow newRow = dtDepositsDetails.NewRow();
                        newRow["gcDepositChargeOrAdjustmentKey"] = Converter.CastToInt(row[filterColumn]);
                        newRow["gcDepositLineItem"] = lineItemDescription + " #" + Converter.CastToString(row[filterColumn]);
                        // Only adjustment rows set the flag; OnClickSave sends rows without it to
                        // ApplyDepositCharge.
                        if (filterColumn == m_DEPOSITADJUSTMENTKEY)
                            newRow["gcAdjustmentFlag"] = true; 
                        // A new en-US format with two currency decimals turns 1234.5 into
                        // "$1,234.50". Because the value is absolute, the string starts with the
                        // dollar sign that OnSelectGridRows strips.
                        System.Globalization.NumberFormatInfo formatInfo = new System.Globalization.CultureInfo("en-US", false).NumberFormat;
                        formatInfo.CurrencyDecimalDigits = 2; 
                        newRow["gcAmount"] = (Math.Abs(Converter.CastToDouble(calcAmount))).ToString("C", formatInfo);
                        // Shows the name of the BillingFamily enum member for the stored integer
                        // instead of the number.
                        newRow["gcBillingFamily"] = Enum.GetName(typeof(BillingFamily), Converter.CastToInt(row[m_BILLINGFAMILY]));
                        dtDepositsDetails.Rows.Add(newRow);
                        dtDepositsDetails.AcceptChanges();
                    }
                }
            }
            return theResult;
        }
        /// <summary>
        /// When ServerApplication.Strings exists, the ref argument replaces the message ID with its
        /// localized text; otherwise the ID itself is shown. The Caution message box opens only if
        /// the lookup succeeded.
        /// </summary>
        private Result DisplayMessage(string p_sMessageId)
        {
            Result theResult = Result.Success;
            if (ServerApplication.Strings != null)
                theResult += ServerApplication.Strings.LoadLocalString(ref p_sMessageId, this, p_sMessageId);
            if (theResult.IsSuccess)
                theResult += OpenMessageBox(p_sMessageId, CmdShowMessageBox.MessageBoxType.Caution);
            return theResult;
        }
    }
}
