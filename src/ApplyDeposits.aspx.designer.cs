namespace Welririx.Billing
{
    public partial class ApplyDeposits
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::Welririx.UI.Web.Controls.GroupArea gaDeposits;
        protected global::Welririx.UI.Web.Controls.Label lblApplySelectedDeposits;
        protected global::Welririx.UI.Web.Controls.EditBox ebAccountNumber;
        protected global::Welririx.UI.Web.Controls.Grid gdDeposits;
        protected global::Welririx.UI.Web.Controls.GridColumn gcDeposit;
        protected global::Welririx.UI.Web.Controls.GridColumn gcAmount;
        protected global::Welririx.UI.Web.Controls.GridColumn gcBillingFamily;
        protected global::Welririx.UI.Web.Controls.Label lblDepositAmount;
        protected global::Welririx.UI.Web.Controls.EditBox ebDepositAmount;
        protected global::Welririx.UI.Web.Controls.NavigationBar nbApplyDeposits;
        protected global::Welririx.UI.Web.Controls.Button btnSave;
        protected global::Welririx.UI.Web.Controls.Button btnSpacer;
        protected global::Welririx.UI.Web.Controls.Button btnClose;
    }
}
