/*
 * Builds object arrays of 414 or 415 values from one row, with each slot filled by applying the
 * matching entry of f to that row.
 */
#nullable enable
using System;
using GrapeCity.Enterprise.Data.DataSource.Common;
using GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor;

namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated {
    using SchemaInfoName = System.String;

    public static partial class TupleArrayUtility {
        private sealed partial class ag<Tin> {
            internal object[] GetValues414(Tin row) {
                // Same loop as GetValues415, but it stops one slot earlier.
                return InvokeGetters(row, 414);
            }

            internal object[] GetValues415(Tin row) {
                return InvokeGetters(row, 415);
            }

            /// <summary>
            /// Slot i holds f[i] applied to row, filled in index order, so f needs at least count
            /// entries; for 415 that means slots 0 through 414.
            /// </summary>
            private object[] InvokeGetters(Tin row, int count) {
                var values = new object[count];
                for (int i = 0; i < count; i++) {
                    values[i] = f[i].Invoke(row);
                }
                return values;
            }
        }
    }
}
