/*
 * Makes a delegate that maps one input to a new 942-slot object array, with slot i holding the
 * result of funclist[i].
 */
using System;
using System.Collections.Generic;

namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    public static partial class TupleArrayUtility
    {
        public static Func<Tin, object[]> CreateArray<Tin>(List<Func<Tin, object>> funclist) => (Tin r) =>
        {
            var values = new object[942];
            for (int i = 0; i < values.Length; i++)
            {
                // funclist needs at least 942 entries, or the list indexer throws.
                values[i] = funclist[i].Invoke(r);
            }
            return values;
        };
    }
}
