// Stand-in for the Welririx applet bases: state values, components by moniker, the controls of the
// hosting page, modal windows, child applets and commands. Only what the applets call.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using Welririx.Collections;
using Welririx.Core;
using Welririx.Core.BatchProcessing;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;
using Page = Welririx.UI.Web.Controls.Page;

namespace Welririx.UI
{
    public abstract class VisualApplet
    {
        private readonly Dictionary<string, object> m_State = new Dictionary<string, object>();
        private EventDelegate m_OnClose;
        private string m_sReturnUrl;
        private string m_sSessionKey;
        internal readonly List<Command> Commands = new List<Command>();
        internal Control View;
        internal string DecorationPrefix = "";
        internal bool IsLoaded;
        internal bool IsClosed;

        public User CurrentUser { get; private set; }
        public ComponentList CompList { get; } = new ComponentList();
        public Page Page { get; internal set; }

        protected abstract string PageUrl { get; }
        protected string PagePath => "~";
        internal string Url => PageUrl;

        /// <summary>Creates the applet that a moniker names and runs its SetDefaultValues; null when none is found.</summary>
        public static VisualApplet Create(string p_sMoniker, User p_User)
        {
            Type type = FindType(p_sMoniker);
            VisualApplet applet = type == null ? null : Activator.CreateInstance(type) as VisualApplet;
            if (applet != null)
            {
                applet.CurrentUser = p_User;
                applet.SetDefaultValues();
            }
            return applet;
        }

        private static Type FindType(string p_sMoniker)
        {
            return AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(p_sMoniker)).FirstOrDefault(t => t != null);
        }

        protected virtual Result SetDefaultValues()
        {
            return Result.Success;
        }

        public virtual Result InitView(object p_Key)
        {
            return Result.Success;
        }

        protected virtual Result InitialLoad()
        {
            return Result.Success;
        }

        internal Result Load()
        {
            IsLoaded = true;
            return InitialLoad();
        }

        public virtual Result OnValidate()
        {
            return Result.Success;
        }

        protected virtual void CleanUpStateSettings()
        {
        }

        protected object NewComponent(string p_sMoniker, User p_User)
        {
            Type type = FindType(p_sMoniker);
            return type == null ? null : Activator.CreateInstance(type);
        }

        protected T NewComponent<T>(User p_User)
        {
            return (T)Activator.CreateInstance(typeof(T).Assembly.GetTypes().First(t => typeof(T).IsAssignableFrom(t) && !t.IsInterface && !t.IsAbstract));
        }

        protected void SaveStateValue(string p_sName, object p_Value)
        {
            m_State[p_sName] = p_Value;
        }

        protected object GetStateValue(string p_sName)
        {
            object value;
            m_State.TryGetValue(p_sName, out value);
            return value;
        }

        protected void ClearStateValue(string p_sName)
        {
            m_State.Remove(p_sName);
        }

        protected Control FindControl(string p_sID)
        {
            return View == null ? null : View.FindControl(p_sID);
        }

        private static Control FindControlContaining(Control p_Parent, string p_sName)
        {
            foreach (Control child in p_Parent.Controls)
            {
                Control found = child.ID != null && child.ID.Contains(p_sName) ? child : FindControlContaining(child, p_sName);
                if (found != null)
                    return found;
            }
            return null;
        }

        /// <summary>The value of the first control whose ID contains the name: a grid gives its GridState.</summary>
        protected object GetControlValueContaining(string p_sName)
        {
            Control control = View == null ? null : FindControlContaining(View, p_sName);
            Grid grid = control as Grid;
            return grid != null ? grid.State : (control as BoundControl)?.Value;
        }

        protected Result SetControlValueContaining(string p_sName, object p_Value)
        {
            BoundControl control = View == null ? null : FindControlContaining(View, p_sName) as BoundControl;
            if (control == null)
                return new Result(this, 0, ResultSeverity.Error, "Control " + p_sName + " not found.");
            control.Value = p_Value;
            return Result.Success;
        }

        public string GetDecoratedName(string p_sControlName)
        {
            return DecorationPrefix + p_sControlName;
        }

        /// <summary>Opens a child applet by moniker; its CloseModalView hands its arguments to p_OnClose.</summary>
        protected Result CallChildApplet(string p_sMoniker, EventDelegate p_OnClose, object p_Key)
        {
            VisualApplet child = Create(p_sMoniker, CurrentUser);
            if (child == null)
                return new Result(this, 0, ResultSeverity.Error, "Applet " + p_sMoniker + " not found.");
            child.m_OnClose = p_OnClose;
            child.m_sReturnUrl = HttpContext.Current.Request.RawUrl;
            return child.InitView(p_Key);
        }

        /// <summary>Keeps the applet in the session for its page and sends the browser there.</summary>
        protected Result OpenModalWindow(string p_sUrl, int p_iWidth, int p_iHeight, string p_sTitle)
        {
            m_sSessionKey = p_sUrl;
            HttpContext.Current.Session[p_sUrl] = this;
            Page.Navigate(p_sUrl);
            return Result.Success;
        }

        protected Result CloseModalView(params object[] p_Args)
        {
            Result res = Result.Success;
            CleanUpStateSettings();
            IsClosed = true;
            HttpContext.Current.Session.Remove(m_sSessionKey);
            if (m_OnClose != null)
                res += m_OnClose(p_Args);
            if (m_sReturnUrl != null)
                Page.Navigate(m_sReturnUrl);
            return res;
        }

        internal Result Close()
        {
            return CloseModalView();
        }
    }
}

namespace Welririx.UI.Web
{
    /// <summary>An applet that shows its own modal page.</summary>
    public abstract class ChildVisualApplet : VisualApplet
    {
        protected Result OpenMessageBox(string p_sMessage, CmdShowMessageBox.MessageBoxType p_Type)
        {
            return Page.AddCommand(new CmdShowMessageBox(p_sMessage, p_Type));
        }
    }

    /// <summary>An applet whose user control another page hosts, such as a scheduler's task page.</summary>
    public abstract class ContainedVisualApplet : VisualApplet
    {
        /// <summary>A task applet takes p_sConfig as its TaskConfig.</summary>
        public Result InitViewEx(object p_Key, string p_Id, string p_sConfig, int p_iTaskKey, object p_Parameters)
        {
            ICalendarBasedTaskApplet task = this as ICalendarBasedTaskApplet;
            if (task != null)
                task.TaskConfig = p_sConfig;
            return Result.Success;
        }
    }

    /// <summary>Something the page does in the browser when it is next shown.</summary>
    public abstract class Command
    {
        internal abstract string ToHtml();
    }

    public class CmdShowMessageBox : Command
    {
        public enum MessageBoxType { Information, Caution, Error }

        private readonly string m_sMessage;
        private readonly MessageBoxType m_Type;

        public CmdShowMessageBox(string p_sMessage, MessageBoxType p_Type)
        {
            m_sMessage = p_sMessage;
            m_Type = p_Type;
        }

        internal override string ToHtml()
        {
            return "<div class=\"messagebox " + m_Type + "\">" + HttpUtility.HtmlEncode(m_sMessage) + "</div>";
        }
    }

    public class CmdSetFocus : Command
    {
        private readonly string m_sControlName;

        public CmdSetFocus(string p_sControlName)
        {
            m_sControlName = p_sControlName;
        }

        internal override string ToHtml()
        {
            return "<script>window.addEventListener('load', function () { document.getElementById('" + m_sControlName + "').focus(); });</script>";
        }
    }
}

namespace Welririx.UI.Web.Events
{
    public delegate Result EventDelegate(params object[] p_Args);
}
