/*
 * Code-behind for the ApplyDeposits.aspx page that ApplyDepositsApplet opens as a modal window.
 * Page_Load does nothing, so the applet fills the page's controls by their IDs.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Welririx;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.Core.Business;
using Welririx.Core;

namespace Welririx.Billing
{
    public partial class ApplyDeposits : Welririx.UI.Web.Controls.Page
    {
        #region Events

        protected void Page_Load(object sender, EventArgs e)
        {
        } // End of Page_Load event

        #endregion
    }
}
