/*
 * Treats deposit charges and adjustments as views over the DepositTransaction table, and each
 * subclass fixes which key column every query filters on. The unapplied amount is the sum of that
 * key's transactions. Applying or reversing a deposit inserts a new transaction copied from the
 * key's latest row, with the amount replaced. LoadByKey uses the key set through the subclass
 * property, while the other two methods take the key as an argument.
 */
using Welririx.Core;
using Welririx.Utility;

namespace Welririx.Billing
{
    public enum BillingFamily { Electric = 1, Water = 2, Gas = 3 }
}

namespace Welririx.Billing.CMSBusinessComponents
{
    public interface IDeposit
    {
        Result LoadByKey();
        Result GetUnAppliedDepositChargeAmount(int p_iKey, ref decimal p_dUnAppliedAmount);
        Result ApplyDeposits(int p_iKey, decimal p_dAmount, bool p_bReverse);
    }

    public interface IDepositCharge : IDeposit
    {
        int DepositChargeKey { get; set; }
    }

    public interface IDepositAdjustment : IDeposit
    {
        int DepositAdjustmentKey { get; set; }
    }

    /// <summary>A deposit charge or adjustment: the DepositTransaction rows that carry its key.</summary>
    public abstract class Deposit : IDeposit
    {
        /// <summary>
        /// Concatenated into every query; both subclasses pass a fixed column name.
        /// </summary>
        private readonly string m_sKeyColumn;
        protected int m_iKey;

        protected Deposit(string p_sKeyColumn)
        {
            m_sKeyColumn = p_sKeyColumn;
        }

        public Result LoadByKey()
        {
            return Database.Scalar("SELECT 1 FROM DepositTransaction WHERE " + m_sKeyColumn + " = @key", "@key", m_iKey) == null ? Result.NoDataFound : Result.Success;
        }

        /// <summary>The sum of the key's transactions: unapplied credit is negative.</summary>
        public Result GetUnAppliedDepositChargeAmount(int p_iKey, ref decimal p_dUnAppliedAmount)
        {
            // TOTAL gives 0.0 rather than NULL when the key has no rows, so an unknown key yields
            // 0. Rows of 100 and -40 yield 60.
            p_dUnAppliedAmount = System.Convert.ToDecimal(Database.Scalar("SELECT TOTAL(TransactionAmount) FROM DepositTransaction WHERE " + m_sKeyColumn + " = @key", "@key", p_iKey));
            return Result.Success;
        }

        /// <summary>Records the application of p_dAmount (negated when p_bReverse) as a transaction of the key.</summary>
        public Result ApplyDeposits(int p_iKey, decimal p_dAmount, bool p_bReverse)
        {
            // Copies the key's newest row (the one with the highest DepositTransactionKey) with
            // the amount replaced; applying 25 with p_bReverse stores -25. When the key has no
            // rows, the SELECT yields nothing and no row is inserted, yet Success is still
            // returned.
            Database.Execute("INSERT INTO DepositTransaction (AccountKey, DepositChargeKey, DepositAdjustmentKey, BillingFamily, LineItemSetup, TransactionAmount) "
                + "SELECT AccountKey, DepositChargeKey, DepositAdjustmentKey, BillingFamily, LineItemSetup, @amount FROM DepositTransaction WHERE " + m_sKeyColumn + " = @key ORDER BY DepositTransactionKey DESC LIMIT 1",
                "@key", p_iKey, "@amount", p_bReverse ? -p_dAmount : p_dAmount);
            return Result.Success;
        }
    }

    public class DepositCharge : Deposit, IDepositCharge
    {
        public DepositCharge() : base("DepositChargeKey")
        {
        }

        public int DepositChargeKey
        {
            get { return m_iKey; }
            set { m_iKey = value; }
        }
    }

    public class DepositAdjustment : Deposit, IDepositAdjustment
    {
        public DepositAdjustment() : base("DepositAdjustmentKey")
        {
        }

        public int DepositAdjustmentKey
        {
            get { return m_iKey; }
            set { m_iKey = value; }
        }
    }
}
