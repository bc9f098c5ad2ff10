/*
 * Collects a fixed number of values (374, 375 or 376) from one input by running stored getter
 * delegates in index order into a new object array.
 */
namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    using System;
    using System.Collections.Generic;

    public static partial class TupleArrayUtility
    {
        private sealed class TupleGetterClosure<Tin>
        {
            /// <summary>
            /// Getter i fills slot i; fewer entries than the requested count makes the List indexer
            /// throw ArgumentOutOfRangeException.
            /// </summary>
            public List<Func<Tin, object>> getters;

            internal object[] GetValues374(Tin r)
            {
                var values = new object[374];
                for (var i = 0; i < values.Length; i++)
                {
                    values[i] = getters[i](r);
                }
                return values;
            }

            internal object[] GetValues375(Tin r)
            {
                var values = new object[375];
                for (var i = 0; i < values.Length; i++)
                {
                    // Getters past index 374 are ignored.
                    values[i] = getters[i](r);
                }
                return values;
            }

            internal object[] GetValues376(Tin r)
            {
                var values = new object[376];
                for (var i = 0; i < values.Length; i++)
                {
                    // Index 375 is the last getter run.
                    values[i] = getters[i](r);
                }
                return values;
            }
        }
    }
}
