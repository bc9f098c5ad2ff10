/*
 * Turns one row into a fixed array of 694 objects by calling each selector in order, so slot i
 * holds selector i's result.
 */
using System;
using System.Collections.Generic;

namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    public static partial class TupleArrayUtility
    {
        private sealed class RowValueSelector694<Tin>
        {
            public List<Func<Tin, object>> Selectors;

            internal object[] GetValues(Tin row)
            {
                var values = new object[694];
                for (int i = 0; i < values.Length; i++)
                {
                    // Selectors must hold at least 694 entries, since fewer makes the list indexer
                    // throw, and any extras are ignored.
                    values[i] = Selectors[i].Invoke(row);
                }
                return values;
            }
        }
    }
}
