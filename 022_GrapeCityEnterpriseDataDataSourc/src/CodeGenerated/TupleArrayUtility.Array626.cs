using System;
using System.Collections.Generic;

namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    public static class TupleArrayUtility
    {
        /// <summary>
        /// Creates a converter that applies each of the 626 column functions to a row, in order.
        /// </summary>
        /// <typeparam name="Tin">The row type.</typeparam>
        /// <param name="funcs">The column functions, one per column.</param>
        /// <returns>A function returning the column values of a row.</returns>
        internal static Func<Tin, object[]> CreateObjectArrayConverter626<Tin>(List<Func<Tin, object>> funcs)
        {
            return r =>
            {
                // The array is always 626 long regardless of funcs.Count; funcs needs at least 626
                // entries, otherwise the indexer throws ArgumentOutOfRangeException on the first
                // row, and entries past 626 are ignored.
                var values = new object[626];
                for (int idx = 0; idx < values.Length; idx++)
                {
                    // Functions run once per row, in column order; an exception from one aborts
                    // the whole row.
                    values[idx] = funcs[idx].Invoke(r);
                }

                return values;
            };
        }
    }
}
