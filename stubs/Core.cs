// Stand-in for the Welririx framework's core types (results, defaults, conversions, the signed-in
// user, component lists and the task applet interfaces): only what the applets call.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Welririx.Core;

namespace Welririx.Core
{
    public enum ResultSeverity { Success, Information, Warning, Error }

    /// <summary>Outcome of an operation: a code, the worst severity seen and every message.</summary>
    public class Result
    {
        private readonly List<string> m_Messages = new List<string>();

        public Result(long p_lCode, ResultSeverity p_Severity, string p_sMessage)
        {
            Code = p_lCode;
            Severity = p_Severity;
            if (p_sMessage != null)
                m_Messages.Add(p_sMessage);
        }

        public Result(object p_Source, long p_lCode, ResultSeverity p_Severity, string p_sMessage)
            : this(p_lCode, p_Severity, p_sMessage)
        {
        }

        public static Result Success => new Result(0, ResultSeverity.Success, null);

        /// <summary>A successful load that found no row.</summary>
        public static Result NoDataFound => new Result(0, ResultSeverity.Success, null) { IsNoDataFound = true };

        public long Code { get; private set; }
        public ResultSeverity Severity { get; private set; }
        public bool IsNoDataFound { get; private set; }
        public IList<string> Messages => m_Messages;
        public bool IsSuccess => Severity < ResultSeverity.Error;
        public bool HasFailed => !IsSuccess;

        public static Result operator +(Result p_Left, Result p_Right)
        {
            Result worst = p_Right.Severity > p_Left.Severity ? p_Right : p_Left;
            Result sum = new Result(worst.Code, worst.Severity, null) { IsNoDataFound = p_Left.IsNoDataFound || p_Right.IsNoDataFound };
            sum.m_Messages.AddRange(p_Left.m_Messages.Concat(p_Right.m_Messages));
            return sum;
        }
    }

    public interface IStringTable
    {
        Result LoadLocalString(ref string p_sText, object p_Source, string p_sMessageId);
    }

    public static class ServerApplication
    {
        /// <summary>The host's string table; none is configured here, so callers show message IDs.</summary>
        public static IStringTable Strings { get; set; }
    }
}

namespace Welririx.Core.Business
{
    public static class NullDefault
    {
        public const int IntDefault = 0;
        public const double DoubleDefault = 0;
        public const decimal DecimalDefault = 0;
        public const string StringDefault = "";
        public const bool BoolDefault = false;
    }

    /// <summary>Lenient casts: null, DBNull or text that does not parse give the NullDefault value.</summary>
    public static class Converter
    {
        private static readonly CultureInfo s_Culture = CultureInfo.GetCultureInfo("en-US");

        public static string CastToString(object p_Value)
        {
            return p_Value == null || p_Value is DBNull ? NullDefault.StringDefault : Convert.ToString(p_Value, s_Culture);
        }

        public static double CastToDouble(object p_Value)
        {
            double value;
            return double.TryParse(CastToString(p_Value), NumberStyles.Any, s_Culture, out value) ? value : NullDefault.DoubleDefault;
        }

        public static int CastToInt(object p_Value)
        {
            int value;
            if (p_Value is Enum)
                return Convert.ToInt32(p_Value);
            return int.TryParse(CastToString(p_Value), NumberStyles.Any, s_Culture, out value) ? value : NullDefault.IntDefault;
        }

        public static int ConvertToInt32(object p_Value)
        {
            return CastToInt(p_Value);
        }

        public static bool StringToBoolean(string p_sValue)
        {
            bool value;
            return bool.TryParse(p_sValue, out value) && value;
        }
    }
}

namespace Welririx
{
    /// <summary>Stand-in for the signed-in user; its access rights come from the host's settings.</summary>
    public class User
    {
        private readonly HashSet<int> m_Rights;

        public User(string p_sRights)
        {
            m_Rights = new HashSet<int>((p_sRights ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse));
        }

        public bool HasAccess(int p_iRight)
        {
            return m_Rights.Contains(p_iRight);
        }
    }
}

namespace Welririx.Collections
{
    /// <summary>An applet's business components, each under the ID it was added with.</summary>
    public class ComponentList
    {
        private readonly Dictionary<string, object> m_Components = new Dictionary<string, object>();

        public void Add(object p_Component, string p_sID)
        {
            m_Components[p_sID] = p_Component;
        }

        public object GetByID(string p_sID)
        {
            object component;
            m_Components.TryGetValue(p_sID, out component);
            return component;
        }
    }
}

namespace Welririx.Core.BatchProcessing
{
    /// <summary>A scheduled task's settings applet, as the scheduler calls it.</summary>
    public interface ITaskApplet
    {
        Result InitViewEx(object p_Key, string p_Id, string p_sConfig);
        Result GetCondition(int scheduleKey, out object condition);
    }

    public interface ICalendarBasedTaskApplet
    {
        string TaskConfig { get; set; }
        string TaskConfigPageName { get; }
        Result InitViewEx(object p_Key, string p_Id, string p_sConfig, int taskKey);
    }
}
