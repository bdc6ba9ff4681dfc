/*
 * User control whose drop-down and edit boxes are declared in its designer partial; Page_Load is
 * empty, so nothing here sets or reads them.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Welririx.UI.Web.Controls;
using Welririx.Core;
using Welririx.Core.Business;

namespace Welririx.Billing
{
    public partial class ApplyDepositsRunTaskManager : System.Web.UI.UserControl
    {
        protected void Page_Load(object sender, EventArgs e)
        {
        }
    }
}
