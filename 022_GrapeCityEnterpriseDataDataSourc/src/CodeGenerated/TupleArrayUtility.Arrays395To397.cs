/*
 * Builds object arrays of fixed length 395, 396 or 397 from one input by calling that many leading
 * entries of f on it in index order. Each ToArray method only passes its length to SelectValues.
 */
#nullable enable


namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    /// <summary>
    /// 支持将集合称为数组的数组
    /// </summary>
    public static partial class TupleArrayUtility
    {
        private sealed partial class ag<Tin>
        {
            internal object[] ToArray395(Tin r)
            {
                return SelectValues(r, 395);
            }

            internal object[] ToArray396(Tin r)
            {
                return SelectValues(r, 396);
            }

            internal object[] ToArray397(Tin r)
            {
                return SelectValues(r, 397);
            }

            private object[] SelectValues(Tin r, int count)
            {
                var values = new object[count];
                for (var i = 0; i < count; i++)
                {
                    // f must hold at least count entries, or indexing throws; entry i's result
                    // goes to slot i, so ToArray396 fills slots 0 through 395.
                    values[i] = f[i].Invoke(r);
                }
                return values;
            }
        }
    }
}
