// Stand-in for the host shell that opens the applets, the least that calls them as the real shell
// would. Open.axd?applet=<moniker>&key=<key> opens an applet for a key; Task.axd?applet=<moniker> is
// the scheduler's task page: a box for the task's XML condition, Open and Save.
using System;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Welririx.Core;
using Welririx.Core.BatchProcessing;
using Welririx.UI;

namespace Welririx.UI.Web
{
    public class Shell : Controls.Page, IRequiresSessionState
    {
        private readonly HtmlForm m_Form = new HtmlForm { ID = "shell" };
        private readonly TextBox m_Condition = new TextBox { ID = "condition", TextMode = TextBoxMode.MultiLine, Rows = 10, Columns = 100 };
        private Control m_Hosted;

        private string Moniker => Request.QueryString["applet"];
        private bool IsTaskPage => Request.Path.EndsWith("Task.axd", StringComparison.OrdinalIgnoreCase);

        protected override void OnInit(EventArgs e)
        {
            Controls.Add(new LiteralControl("<!DOCTYPE html><html><head><title>" + Moniker + "</title></head><body>"));
            Controls.Add(m_Form);
            Controls.Add(new LiteralControl("</body></html>"));
            base.OnInit(e);
            if (IsTaskPage)
            {
                m_Form.Controls.Add(m_Condition);
                AddButton("open", "Open", OnOpen);
                AddButton("save", "Save", OnSave);
                if (Applet != null)
                    HostControl(Applet);
            }
            else
            {
                VisualApplet applet = VisualApplet.Create(Moniker, SignedInUser);
                AddResult(applet == null ? new Result(0, ResultSeverity.Error, "Applet " + Moniker + " not found.") : applet.InitView(Request.QueryString["key"]));
            }
        }

        private void AddButton(string p_sID, string p_sText, EventHandler p_OnClick)
        {
            System.Web.UI.WebControls.Button button = new System.Web.UI.WebControls.Button { ID = p_sID, Text = p_sText };
            button.Click += p_OnClick;
            m_Form.Controls.Add(button);
        }

        private void HostControl(VisualApplet p_Applet)
        {
            if (m_Hosted != null)
                m_Form.Controls.Remove(m_Hosted);
            m_Hosted = LoadControl(p_Applet.Url);
            m_Hosted.ID = "applet";
            m_Form.Controls.Add(m_Hosted);
            Host(p_Applet, m_Hosted);
            p_Applet.DecorationPrefix = m_Hosted.ClientID + "_";
        }

        private void OnOpen(object sender, EventArgs e)
        {
            VisualApplet applet = VisualApplet.Create(Moniker, SignedInUser);
            Session[Request.AppRelativeCurrentExecutionFilePath] = applet;
            HostControl(applet);
            AddResult(((ITaskApplet)applet).InitViewEx(null, Moniker, m_Condition.Text));
        }

        private void OnSave(object sender, EventArgs e)
        {
            if (Applet == null)
                return;
            Result res = Applet.OnValidate();
            object condition;
            if (res.Messages.Count == 0)
                res += ((ITaskApplet)Applet).GetCondition(0, out condition);
            if (res.Messages.Count == 0)
                m_Condition.Text = ((ICalendarBasedTaskApplet)Applet).TaskConfig;
            AddResult(res);
        }
    }
}
