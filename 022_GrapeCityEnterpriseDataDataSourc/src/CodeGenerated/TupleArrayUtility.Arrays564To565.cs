namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    public static partial class TupleArrayUtility
    {
        /// <summary>
        /// Applies a list of column selectors to a row and collects the values into an object array.
        /// </summary>
        private sealed partial class RowValueCollector<Tin>
        {
            /// <summary>
            /// Runs f[0] to f[563] on r in index order, so f must hold at least 564 selectors or
            /// the loop throws IndexOutOfRangeException; surplus selectors are ignored.
            /// </summary>
            internal object[] CollectValues564(Tin r)
            {
                var values = new object[564];
                for (int i = 0; i < values.Length; i++)
                    values[i] = f[i].Invoke(r);
                return values;
            }

            /// <summary>
            /// Same as CollectValues564 but needs at least 565 selectors.
            /// </summary>
            internal object[] CollectValues565(Tin r)
            {
                var values = new object[565];
                for (int i = 0; i < values.Length; i++)
                    values[i] = f[i].Invoke(r);
                return values;
            }
        }
    }
}
