/*
 * Builds a 608-element object array from one input by calling a list of per-slot getter delegates
 * in order.
 */
using System;
using System.Collections.Generic;

namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{

    /// <summary>
    /// 元组工具类
    /// </summary>
    public static partial class TupleArrayUtility
    {
        private sealed class RowValuesGetter<TIn>
        {
            public List<Func<TIn, object>> f;

            internal object[] GetValues(TIn r)
            {
                var result = new object[608];
                // Slot i comes from f[i]; f needs at least 608 entries, or the List indexer
                // throws, and any entries beyond index 607 are ignored.
                for (int i = 0; i < 608; i++)
                    result[i] = f[i].Invoke(r);
                return result;
            }
        }
    }
}
