/*
 * Turns a list of per-input functions into one function that yields an object array, handing the
 * list and its count to GetFuncByLength.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    public static partial class TupleArrayUtility
    {
        public static System.Func<Tin, object[]> CombineToObjectArrayFunc<Tin>(
            List<System.Func<Tin, object>> list
            )
        {
            // The list must not be null, since its Count is read before the call.
            return GetFuncByLength(list.Count, list);
        }
    }
}
