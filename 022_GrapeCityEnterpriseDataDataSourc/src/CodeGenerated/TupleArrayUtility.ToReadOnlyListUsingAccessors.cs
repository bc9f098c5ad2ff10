/*
 * Turns a list of items into rows of values, one row per item and one value per accessor, in the
 * input's order.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated{
    public static class TupleArrayUtility{
        public static IReadOnlyList<object?[]> ToReadOnlyListUsingAccessors<Tin>(this IReadOnlyList<Tin> dataInput, IReadOnlyList<Func<Tin, object?>> accessors)
        {
            // An empty input gives back an empty list rather than null.
            var result = new List<object?[]>();
            foreach(var item in dataInput)
            {
                // Column positions follow the accessor list's order, so an empty accessor list
                // yields empty rows.
                var subresult = accessors.Select(fn => fn(item)).ToArray();
                result.Add(subresult);
            }
            return result;
        }
    }
}
