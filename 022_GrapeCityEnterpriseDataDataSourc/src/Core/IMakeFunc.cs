/*
 * Single-method contract for objects that build a CompiledFunc.
 */
namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.Core
{
    internal interface IMakeFunc
    {
        CompiledFunc MakeFunc();
    }
}
