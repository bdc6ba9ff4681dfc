/*
 * Holds the settings of an apply deposits run: whether deposits go to a bill or to an account,
 * plus the bill type and account filters. Each filter is a lookup object created once and edited
 * through its own properties. ApplyDepositsRunTaskCondition carries the same settings in flat
 * form, with codes as strings and the target and bill type as ints.
 */
using System;

namespace Welririx.Billing
{
    /// <summary>
    /// Values start at 1, so a zero ApplicationTarget in a task condition matches no named member.
    /// </summary>
    public enum ApplyDepositsTarget { Bill = 1, Account = 2 }

    public interface IApplyDepositsRun
    {
        ApplyDepositsTarget ApplicationTarget { get; set; }
        BillType BillType { get; }
        ICycle BillingCycle { get; }
        IArea AccountArea { get; }
        IClass AccountClass { get; }
        IAccountGroup AccountGroup { get; }
        ISubGroup AccountSubGroup { get; }
    }

    /// <summary>The settings of an apply deposits run that its task page edits.</summary>
    public class ApplyDepositsRun : IApplyDepositsRun
    {
        public ApplyDepositsTarget ApplicationTarget { get; set; } = ApplyDepositsTarget.Bill;
        public BillType BillType { get; } = new BillType();
        public ICycle BillingCycle { get; } = new Cycle();
        public IArea AccountArea { get; } = new Area();
        public IClass AccountClass { get; } = new Class();
        public IAccountGroup AccountGroup { get; } = new AccountGroup();
        public ISubGroup AccountSubGroup { get; } = new SubGroup();
    }

    /// <summary>The XML condition of an apply deposits run task; BillType is the bill type's key.</summary>
    [Serializable]
    public class ApplyDepositsRunTaskCondition
    {
        public int DepositRunKey;
        public int ApplicationTarget;
        public int BillType;
        public string BillingCycle;
        public string AccountArea;
        public string AccountClass;
        public string Group;
        public string SubGroup;
        public bool IsProcessing;
    }
}
