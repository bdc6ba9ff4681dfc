/*
 * Loads a billing account's number and its deposit transactions, both by AccountKey, which the
 * caller must set first. Account implements IAccount from another namespace, so other components
 * can reach it through that interface.
 */
using System.Data;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Common.BusinessComponents;
using Welririx.Utility;

namespace Welririx.Common.BusinessComponents
{
    public interface IAccount
    {
        int AccountKey { get; set; }
        string Number { get; }
        Result LoadByKey();
        Result GetAccountUnappliedDepositsDetails(ref DataTable p_dtDeposits);
    }
}

namespace Welririx.Billing
{
    public class Account : IAccount
    {
        public int AccountKey { get; set; }
        public string Number { get; private set; } = NullDefault.StringDefault;

        public Result LoadByKey()
        {
            // A null scalar result is taken as no matching account; Number then keeps whatever
            // value it held before the call.
            object number = Database.Scalar("SELECT Number FROM Account WHERE AccountKey = @key", "@key", AccountKey);
            if (number == null)
                return Result.NoDataFound;
            Number = (string)number;
            return Result.Success;
        }

        /// <summary>
        /// Every deposit transaction of the account: DepositChargeKey, DepositAdjustmentKey (0 where
        /// the row is not of that kind), BillingFamily, LineItemSetup and TransactionAmount.
        /// </summary>
        public Result GetAccountUnappliedDepositsDetails(ref DataTable p_dtDeposits)
        {
            // Fills the caller's table in place and returns Success even when no rows match, so
            // callers must check the row count themselves.
            Database.Fill(p_dtDeposits, "SELECT DepositChargeKey, DepositAdjustmentKey, BillingFamily, LineItemSetup, TransactionAmount FROM DepositTransaction WHERE AccountKey = @key", "@key", AccountKey);
            return Result.Success;
        }
    }
}
