/*
 * Builds a delegate that turns one input value into a 722-element object array by calling each
 * function in funcList in order.
 */
using System;
using System.Collections.Generic;

namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    public static partial class TupleArrayUtility
    {
        public static Func<T1, object[]> ConvertToObjectArray<T1>(List<Func<T1, object>> funcList)
        {
            return r =>
            {
                var values = new object[722];
                for (int i = 0; i < values.Length; i++)
                {
                    // funcList needs at least 722 entries, or this indexer throws when the
                    // delegate runs.
                    values[i] = funcList[i](r);
                }
                return values;
            };
        }
    }
}
