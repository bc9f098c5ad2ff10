/*
 * Builds an object array of fixed length (256, 257, 258 or 259, depending on the method) from a
 * single input. Slot i holds the result of calling element i of f with that input. The methods
 * differ only in length, so f must have an entry for every index below it.
 */
using System.Linq.Expressions;
using GrapeCity.Enterprise.Data.DataSource.Common.Exceptions;
using GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.Utility;

namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    /// <summary>
    /// 用于运行时动态生成Tuple类型创建方法的辅助类，避免每个页面业务逻辑中都包含一个辅助类，减小安装包体积。
    /// </summary>
    public static partial class TupleArrayUtility
    {
        private sealed partial class ag<Tin>
        {
            internal object[] ToArray256(Tin r)
            {
                var values = new object[256];
                for (var i = 0; i < values.Length; i++)
                {
                    // Calls run in index order; if one throws, the partly filled array is dropped
                    // and nothing is returned.
                    values[i] = f[i](r);
                }
                return values;
            }

            internal object[] ToArray257(Tin r)
            {
                var values = new object[257];
                for (var i = 0; i < values.Length; i++)
                {
                    values[i] = f[i](r);
                }
                return values;
            }

            internal object[] ToArray258(Tin r)
            {
                var values = new object[258];
                for (var i = 0; i < values.Length; i++)
                {
                    values[i] = f[i](r);
                }
                return values;
            }

            internal object[] ToArray259(Tin r)
            {
                // With 259 slots, i runs from 0 through 258.
                var values = new object[259];
                for (var i = 0; i < values.Length; i++)
                {
                    values[i] = f[i](r);
                }
                return values;
            }
        }
    }
}
