/*
 * Builds a fixed 740-slot object array from one input value, filling slot i with the result of
 * calling f[i] on that value.
 */
namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    /// <summary>
    /// 生成行的值
    /// </summary>
    public static partial class TupleArrayUtility
    {
        #region 生成行的值

        private sealed partial class ag<Tin>
        {
            internal object[] gvp(Tin r)
            {
                // The length is fixed at 740, so f is read at every index from 0 through 739.
                var values = new object[740];
                for (var i = 0; i < values.Length; i++)
                {
                    values[i] = f[i](r);
                }
                return values;
            }
        }

        #endregion
    }
}
