namespace Welririx.Billing
{
    public partial class ApplyDepositsRunTaskManager
    {
        protected global::Welririx.UI.Web.Controls.GroupArea gaApplyDepositsRun;
        protected global::Welririx.UI.Web.Controls.DropDownBox ddApplyDepositsTo;
        protected global::Welririx.UI.Web.Controls.EditBox ebBillType;
        protected global::Welririx.UI.Web.Controls.EditBox ebGroup;
        protected global::Welririx.UI.Web.Controls.EditBox ebAccountArea;
        protected global::Welririx.UI.Web.Controls.EditBox ebSubGroup;
        protected global::Welririx.UI.Web.Controls.EditBox ebAccountClass;
        protected global::Welririx.UI.Web.Controls.EditBox ebBillingCycle;
    }
}
