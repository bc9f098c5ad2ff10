/*
 * Builds fixed-length object arrays of 371, 372 or 373 values from one row of type Tin, filling
 * slot i with the result of invoking f[i] on that row, in ascending index order.
 */
using GrapeCity.Enterprise.Data.DataSource.Common.Abstraction.Utility;
using GrapeCity.Enterprise.Data.SqlClient.Server;
using GrapeCity.Enterprise.Data.SqlEngine;
using GrapeCity.Enterprise.Data.SqlEngine.Command;
using GrapeCity.Enterprise.Data.SqlEngine.Values;
using GrapeCity.Enterprise.Data.VBFunctionLib;
using System.Linq.Expressions;
using System.Reflection.Emit;
using VBFunctionLib;

namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    public static partial class TupleArrayUtility
    {
        private sealed partial class ag<Tin>
        {
            /// <summary>
            /// Reads 371 column values from the row.
            /// </summary>
            internal object[] ToValueArray371(Tin r)
            {
                // The length is fixed at 371, so f must hold at least 371 entries or the indexing
                // fails, and any entries beyond that are not read.
                var values = new object[371];
                for (int i = 0; i < values.Length; i++)
                {
                    // Every call receives the same row r, so entry i of f alone decides the value
                    // stored in slot i.
                    values[i] = f[i].Invoke(r);
                }
                return values;
            }

            /// <summary>
            /// Reads 372 column values from the row.
            /// </summary>
            internal object[] ToValueArray372(Tin r)
            {
                // Same loop with one more slot, so f[371] also gets read.
                var values = new object[372];
                for (int i = 0; i < values.Length; i++)
                {
                    values[i] = f[i].Invoke(r);
                }
                return values;
            }

            /// <summary>
            /// Reads 373 column values from the row.
            /// </summary>
            internal object[] ToValueArray373(Tin r)
            {
                // With 373 slots, the last value read comes from f[372].
                var values = new object[373];
                for (int i = 0; i < values.Length; i++)
                {
                    values[i] = f[i].Invoke(r);
                }
                return values;
            }
        }
    }
}
