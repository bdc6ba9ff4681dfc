/*
 * Checks that a billing code exists, using the runtime class name as the table name, so Cycle
 * queries table Cycle and SubGroup queries table SubGroup.
 */
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Utility;

namespace Welririx.Billing
{
    public interface ICodeLookup
    {
        string Code { get; set; }
        Result LoadByKey();
    }

    public interface ICycle : ICodeLookup { }
    public interface IArea : ICodeLookup { }
    public interface IClass : ICodeLookup { }
    public interface IAccountGroup : ICodeLookup { }
    public interface ISubGroup : ICodeLookup { }

    /// <summary>A billing code held in the table that bears the class's name.</summary>
    public abstract class CodeLookup : ICodeLookup
    {
        public string Code { get; set; } = NullDefault.StringDefault;

        public Result LoadByKey()
        {
            // This only tests existence: the selected Code is not read back. GetType gives the
            // most derived class, so a further subclass would query a table of its own name.
            return Database.Scalar("SELECT Code FROM " + GetType().Name + " WHERE Code = @code", "@code", Code) == null ? Result.NoDataFound : Result.Success;
        }
    }

    public class Cycle : CodeLookup, ICycle { }
    public class Area : CodeLookup, IArea { }
    public class Class : CodeLookup, IClass { }
    public class AccountGroup : CodeLookup, IAccountGroup { }
    public class SubGroup : CodeLookup, ISubGroup { }
}
