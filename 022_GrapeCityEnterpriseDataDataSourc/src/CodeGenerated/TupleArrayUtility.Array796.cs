/*
 * Turns one entity into a 796-slot object array, filling each slot by calling the same-index entry
 * of f on that entity.
 */
namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    /// <summary>
    /// 实体到对象数组相互转换机制
    /// </summary>
    public static partial class TupleArrayUtility
    {
        private sealed partial class ag<Tin>
        {
            /// <summary>
            /// 用列萃取方法把一个实体转为一行对象数组（796列）
            /// </summary>
            internal object[] BuildRow(Tin r)
            {
                var row = new object[796];
                for (int col = 0; col < row.Length; col++)
                {
                    // f needs at least 796 entries, or this line throws.
                    row[col] = f[col](r);
                }
                return row;
            }
        }
    }
}
