/*
 * Turns a tuple into an object array of 985 values by calling stored per-position accessor
 * delegates in order.
 */
using System;
using System.Collections.Generic;

namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    public static partial class TupleArrayUtility
    {
        private sealed class TupleArrayAccessor<Tin>
        {
            /// <summary>
            /// Must hold at least 985 delegates, or ToArray throws from the list indexer; delegates
            /// past index 984 are never called.
            /// </summary>
            public List<Func<Tin, object>> Accessors;

            /// <summary>
            /// 依次调用前985个访问器，返回元组值数组
            /// </summary>
            /// <param name="r">元组</param>
            /// <returns>元组值数组</returns>
            internal object[] ToArray(Tin r)
            {
                var result = new object[985];
                for (var i = 0; i < result.Length; i++)
                {
                    // Slot i gets the result of delegate i, so list order sets array order.
                    result[i] = Accessors[i](r);
                }

                return result;
            }
        }
    }
}
