// Stand-in for the Welririx web controls and page glue: each control is a System.Web control so that
// the markup builds it; the page finds its applet, runs InitialLoad on the applet's first showing,
// calls the handlers that the controls name, copies bound values between controls and components,
// and shows queued commands and result messages.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Web;
using System.Web.UI;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.UI;
using Welririx.UI.Web;

namespace Welririx.UI.Web.Controls
{
    public class Page : System.Web.UI.Page
    {
        private const string m_NAVIGATEItem = "Welririx.Navigate";
        private Result m_Result = Result.Success;
        internal VisualApplet Applet;

        internal static User SignedInUser => new User(ConfigurationManager.AppSettings["AccessRights"]);

        internal static void Navigate(string p_sUrl)
        {
            HttpContext.Current.Items[m_NAVIGATEItem] = p_sUrl;
        }

        public Result AddCommand(Command p_Command)
        {
            Applet.Commands.Add(p_Command);
            return Result.Success;
        }

        internal void Host(VisualApplet p_Applet, Control p_View)
        {
            Applet = p_Applet;
            p_Applet.Page = this;
            p_Applet.View = p_View;
        }

        internal void AddResult(Result p_Result)
        {
            m_Result += p_Result;
        }

        internal void RunHandler(string p_sHandler)
        {
            if (Applet != null && p_sHandler != null)
                AddResult((Result)Applet.GetType().GetMethod(p_sHandler).Invoke(Applet, null));
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            VisualApplet applet = Session[Request.AppRelativeCurrentExecutionFilePath] as VisualApplet;
            if (applet != null)
                Host(applet, this);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (IsPostBack && Applet != null)
                Bind(Applet.View, true);
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            if (Applet != null && !Applet.IsLoaded)
                AddResult(Applet.Load());
            string url = Context.Items[m_NAVIGATEItem] as string;
            if (url != null)
            {
                Response.Redirect(url);
                return;
            }
            StringBuilder html = new StringBuilder();
            foreach (string message in m_Result.Messages)
                html.Append("<div class=\"message\">").Append(HttpUtility.HtmlEncode(message)).Append("</div>");
            if (Applet != null)
            {
                Bind(Applet.View, false);
                html.Append(string.Concat(Applet.Commands.Select(c => c.ToHtml())));
                Applet.Commands.Clear();
                if (Applet.IsClosed)
                {
                    Form.Controls.Clear();
                    html.Append("<p class=\"closed\">This window is closed.</p><script>window.close();</script>");
                }
            }
            // Added last, so that the view state of the controls before it keeps its places.
            Form.Controls.Add(new LiteralControl(html.ToString()));
        }

        /// <summary>Copies each bound control's value into the component that its DataMember names, or back.</summary>
        private void Bind(Control p_Parent, bool p_bToComponents)
        {
            foreach (Control child in p_Parent.Controls)
            {
                BoundControl control = child as BoundControl;
                if (control != null && !string.IsNullOrEmpty(control.DataMember))
                {
                    string[] path = control.DataMember.Split('.');
                    object target = Applet.CompList.GetByID(path[0]);
                    for (int i = 1; i < path.Length - 1; i++)
                        target = FindProperty(target, path[i]).GetValue(target);
                    PropertyInfo property = FindProperty(target, path[path.Length - 1]);
                    if (p_bToComponents)
                        property.SetValue(target, property.PropertyType.IsEnum ? Enum.Parse(property.PropertyType, control.Text) : Convert.ChangeType(control.Text, property.PropertyType));
                    else
                        control.Value = property.GetValue(target);
                }
                Bind(child, p_bToComponents);
            }
        }

        // Also finds a property that the component implements explicitly.
        private static PropertyInfo FindProperty(object p_Target, string p_sName)
        {
            Type type = p_Target.GetType();
            return type.GetProperty(p_sName) ?? type.GetInterfaces().Select(i => i.GetProperty(p_sName)).First(p => p != null);
        }
    }

    /// <summary>A control with a text value that the form posts back, optionally bound to a component.</summary>
    public abstract class BoundControl : Control, IPostBackDataHandler
    {
        public string DataMember { get; set; }

        public string Text
        {
            get { return (string)ViewState["Text"] ?? NullDefault.StringDefault; }
            set { ViewState["Text"] = value; }
        }

        public object Value
        {
            get { return Text; }
            set { Text = Converter.CastToString(value); }
        }

        bool IPostBackDataHandler.LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            Text = postCollection[postDataKey];
            return false;
        }

        void IPostBackDataHandler.RaisePostDataChangedEvent()
        {
        }
    }

    public class EditBox : BoundControl, IPostBackEventHandler
    {
        /// <summary>The applet handler that the lookup button calls; no button when empty.</summary>
        public string LookupHandler { get; set; }
        public bool ReadOnly { get; set; }

        void IPostBackEventHandler.RaisePostBackEvent(string eventArgument)
        {
            ((Page)Page).RunHandler(LookupHandler);
        }

        protected override void Render(HtmlTextWriter writer)
        {
            writer.Write("<input type=\"text\" id=\"{0}\" name=\"{1}\" value=\"{2}\"{3} />", ClientID, UniqueID, HttpUtility.HtmlAttributeEncode(Text), ReadOnly ? " readonly" : "");
            if (!string.IsNullOrEmpty(LookupHandler))
                writer.Write("<input type=\"button\" id=\"{0}_lookup\" value=\"...\" onclick=\"{1}\" />", ClientID, Page.ClientScript.GetPostBackEventReference(this, "lookup"));
        }
    }

    public class DropDownBox : BoundControl
    {
        /// <summary>The choices, separated by commas.</summary>
        public string Items { get; set; }

        protected override void Render(HtmlTextWriter writer)
        {
            writer.Write("<select id=\"{0}\" name=\"{1}\">", ClientID, UniqueID);
            foreach (string item in Items.Split(','))
                writer.Write("<option{0}>{1}</option>", item == Text ? " selected" : "", HttpUtility.HtmlEncode(item));
            writer.Write("</select>");
        }
    }

    public class Label : Control
    {
        public string Text { get; set; }

        protected override void Render(HtmlTextWriter writer)
        {
            writer.Write("<span id=\"{0}\">{1}</span>", ClientID, HttpUtility.HtmlEncode(Text));
        }
    }

    public class GroupArea : Control
    {
        public string Text { get; set; }

        protected override void Render(HtmlTextWriter writer)
        {
            writer.Write("<fieldset id=\"{0}\">", ClientID);
            if (Text != null)
                writer.Write("<legend>{0}</legend>", HttpUtility.HtmlEncode(Text));
            RenderChildren(writer);
            writer.Write("</fieldset>");
        }
    }

    public class NavigationBar : GroupArea
    {
    }

    public class Button : Control, IPostBackEventHandler
    {
        public string Text { get; set; }
        /// <summary>The applet handler that a click calls.</summary>
        public string Handler { get; set; }
        /// <summary>A click closes the applet's window instead.</summary>
        public bool CloseView { get; set; }

        void IPostBackEventHandler.RaisePostBackEvent(string eventArgument)
        {
            Page page = (Page)Page;
            if (CloseView)
                page.AddResult(page.Applet.Close());
            else
                page.RunHandler(Handler);
        }

        protected override void Render(HtmlTextWriter writer)
        {
            writer.Write("<input type=\"submit\" id=\"{0}\" name=\"{1}\" value=\"{2}\" />", ClientID, UniqueID, HttpUtility.HtmlAttributeEncode(Text));
        }
    }

    public class GridColumn : Control
    {
        /// <summary>The data column that the column shows.</summary>
        public string InternalColumnID { get; set; }
        public string HeaderText { get; set; }
    }

    /// <summary>A table of rows with a check box each; checking one calls SelectHandler, Clear calls ClearHandler.</summary>
    public class Grid : Control, IPostBackEventHandler
    {
        private List<int> m_Selected = new List<int>();

        public string SelectHandler { get; set; }
        public string ClearHandler { get; set; }

        // Kept in the session for the page, not in the view state.
        private DataTable Data
        {
            get { return Page.Session[Page.Request.AppRelativeCurrentExecutionFilePath + "$" + UniqueID] as DataTable; }
            set { Page.Session[Page.Request.AppRelativeCurrentExecutionFilePath + "$" + UniqueID] = value; }
        }

        public GridState State => new GridState(Data, m_Selected);

        public Result AddData(DataTable p_Data)
        {
            Data = p_Data;
            return Result.Success;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (Page.IsPostBack)
                m_Selected = (Page.Request.Form.GetValues(UniqueID + "$sel") ?? new string[0]).Select(int.Parse).ToList();
            else
                Data = null;
        }

        void IPostBackEventHandler.RaisePostBackEvent(string eventArgument)
        {
            if (eventArgument == "clear")
                m_Selected.Clear();
            ((Page)Page).RunHandler(eventArgument == "clear" ? ClearHandler : SelectHandler);
        }

        protected override void Render(HtmlTextWriter writer)
        {
            List<GridColumn> columns = Controls.OfType<GridColumn>().ToList();
            writer.Write("<table id=\"{0}\" class=\"grid\"><tr><th></th>", ClientID);
            foreach (GridColumn column in columns)
                writer.Write("<th>{0}</th>", HttpUtility.HtmlEncode(column.HeaderText));
            writer.Write("</tr>");
            for (int i = 0; Data != null && i < Data.Rows.Count; i++)
            {
                writer.Write("<tr><td><input type=\"checkbox\" name=\"{0}$sel\" value=\"{1}\"{2} onclick=\"{3}\" /></td>", UniqueID, i, m_Selected.Contains(i) ? " checked" : "", Page.ClientScript.GetPostBackEventReference(this, "select"));
                foreach (GridColumn column in columns)
                    writer.Write("<td>{0}</td>", HttpUtility.HtmlEncode(Converter.CastToString(Data.Rows[i][column.InternalColumnID])));
                writer.Write("</tr>");
            }
            writer.Write("</table><a id=\"{0}_clear\" href=\"{1}\">Clear</a>", ClientID, Page.ClientScript.GetPostBackClientHyperlink(this, "clear"));
        }
    }

    /// <summary>The selected rows of a grid, with their cells by data column.</summary>
    public class GridState
    {
        internal GridState(DataTable p_Data, IEnumerable<int> p_Selected)
        {
            SelectedRows = p_Selected.Where(i => p_Data != null && i < p_Data.Rows.Count).Select(i => new GridRow(p_Data.Rows[i])).ToList();
        }

        public IList<GridRow> SelectedRows { get; private set; }

        public class GridRow
        {
            internal GridRow(DataRow p_Row)
            {
                foreach (DataColumn column in p_Row.Table.Columns)
                    Cells[column.ColumnName] = new GridCell { Value = p_Row[column] };
            }

            public GridCells Cells { get; } = new GridCells();
        }

        public class GridCells : Dictionary<string, GridCell>
        {
            public GridCell GetByInternalColumnID(string p_sColumnID)
            {
                return this[p_sColumnID];
            }
        }

        public class GridCell
        {
            public object Value { get; internal set; }
        }
    }
}
