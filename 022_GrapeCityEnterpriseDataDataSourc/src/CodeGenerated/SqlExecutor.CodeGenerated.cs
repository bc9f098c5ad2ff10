/*
 * Turns one input item into a 721-slot object array, filling each slot with the result of invoking
 * the entry of f at that slot's index on the item.
 */
using System.Collections.Concurrent;
using System.Linq.Expressions;
using GrapeCity.Enterprise.Data.DataSource.Common.Abstraction;
using GrapeCity.Enterprise.Data.DataSource.Common.Enums;
using GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor;
using GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.DataSource;
namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    public static partial class TupleArrayUtility
    {
        private sealed partial class ag<Tin>
        {
            internal object[] ConvertWidth721(Tin item)
            {
                var values = new object[721];
                // Slot i receives the result for index i, so the output order follows the order of
                // f.
                for (int i = 0; i < values.Length; i++)
                {
                    values[i] = f[i](item);
                }

                return values;
            }
        }
    }
}
