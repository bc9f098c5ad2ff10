/*
 * Builds one fixed-size object array from a single Tin row, with one method for each size from 288
 * to 291, filling slot i from f at the same index; the methods only read f and can be called in
 * any order.
 */
using GrapeCity.Enterprise.Data.Common.Abstraction;

namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    /// <summary>
    /// 用于将元组数组转换为GetItem形式以适用于需要union多个select的外部数据源
    /// </summary>
    public static partial class TupleArrayUtility
    {
        #region 转换扩展方法
        
        #endregion 转换扩展方法

        private sealed partial class ag<Tin>
        {
            internal object[] ToObjectArray288(Tin r)
            {
                // The array length alone sets how many entries of f are read, here indices 0
                // through 287.
                var result = new object[288];
                for (int i = 0; i < result.Length; i++)
                {
                    result[i] = f[i](r);
                }
                return result;
            }

            internal object[] ToObjectArray289(Tin r)
            {
                // Same pattern with 289 slots, so the last slot holds f[288](r).
                var result = new object[289];
                for (int i = 0; i < result.Length; i++)
                {
                    result[i] = f[i](r);
                }
                return result;
            }

            internal object[] ToObjectArray290(Tin r)
            {
                // Reads indices 0 through 289 of f.
                var result = new object[290];
                for (int i = 0; i < result.Length; i++)
                {
                    result[i] = f[i](r);
                }
                return result;
            }

            internal object[] ToObjectArray291(Tin r)
            {
                // Reads indices 0 through 290 of f.
                var result = new object[291];
                for (int i = 0; i < result.Length; i++)
                {
                    result[i] = f[i](r);
                }
                return result;
            }
        }
    }
}
