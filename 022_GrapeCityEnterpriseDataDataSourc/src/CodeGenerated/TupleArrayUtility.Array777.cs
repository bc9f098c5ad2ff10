/*
 * Builds a converter that maps one input row to a 777-slot object array, filling slot i with the
 * result of selector i.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    public static partial class TupleArrayUtility
    {
        private static Func<Tin, object[]> CreateArrayConverter777<Tin>(IEnumerable<Func<Tin, object>> combination)
        {
            // Listed once so each call indexes a list; it needs at least 777 selectors, and any
            // extras are ignored.
            List<Func<Tin, object>> selectors = combination.ToList();
            return r =>
            {
                var values = new object[777];
                for (var i = 0; i < values.Length; i++)
                {
                    values[i] = selectors[i].Invoke(r);
                }
                return values;
            };
        }
    }
}
