/*
 * Loads bill types from the BillType table, either one by key or a list filtered by status and
 * name prefix. The name is reachable only through IBillTypeBase, because BillType implements that
 * interface explicitly. BillTypeCollection rebuilds its list on each load and exposes the items as
 * object, so callers cast them back to IBillType.
 */
using System.Collections.Generic;
using System.Data;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Utility;

namespace Welririx.Billing
{
    public interface IBillTypeBase
    {
        string BillType { get; set; }
        int BillTypeKey { get; set; }
    }

    public interface IBillType : IBillTypeBase
    {
        Result LoadByKey();
    }

    public interface IBillTypeCollection
    {
        int Count { get; }
        object this[int p_iIndex] { get; }
        Result LoadBillTypes(string p_sBillType, string p_sStatus);
    }

    public class BillType : IBillType
    {
        private string m_sBillType = NullDefault.StringDefault;

        // Explicit, since a member cannot share its class's name.
        string IBillTypeBase.BillType
        {
            get { return m_sBillType; }
            set { m_sBillType = value; }
        }

        public int BillTypeKey { get; set; }

        public Result LoadByKey()
        {
            object billType = Database.Scalar("SELECT BillType FROM BillType WHERE BillTypeKey = @key", "@key", BillTypeKey);
            if (billType == null)
                return Result.NoDataFound;
            m_sBillType = (string)billType;
            return Result.Success;
        }
    }

    public class BillTypeCollection : IBillTypeCollection
    {
        private readonly List<IBillType> m_BillTypes = new List<IBillType>();

        public int Count => m_BillTypes.Count;
        /// <summary>
        /// An index outside 0 to Count - 1 throws from the underlying list.
        /// </summary>
        public object this[int p_iIndex] => m_BillTypes[p_iIndex];

        /// <summary>The bill types of the status whose name starts with the text, in name order.</summary>
        public Result LoadBillTypes(string p_sBillType, string p_sStatus)
        {
            // Cleared first, so a repeated call replaces the list rather than appending to it, and
            // an empty result leaves Count at 0.
            m_BillTypes.Clear();
            // The trimmed text is used as a prefix. For example, " Gas " becomes the pattern
            // 'Gas%', which matches Gas and Gas Meter. An empty text matches every bill type of
            // the status, and a null text throws at Trim.
            DataTable billTypes = Database.Fill(new DataTable(), "SELECT BillTypeKey, BillType FROM BillType WHERE Status = @status AND BillType LIKE @billType || '%' ORDER BY BillType",
                "@status", p_sStatus, "@billType", p_sBillType.Trim());
            foreach (DataRow row in billTypes.Rows)
            {
                IBillType billType = new BillType { BillTypeKey = Converter.CastToInt(row["BillTypeKey"]) };
                // Set through the interface-typed variable, because the BillType property is
                // implemented explicitly.
                billType.BillType = Converter.CastToString(row["BillType"]);
                m_BillTypes.Add(billType);
            }
            return m_BillTypes.Count == 0 ? Result.NoDataFound : Result.Success;
        }
    }
}
