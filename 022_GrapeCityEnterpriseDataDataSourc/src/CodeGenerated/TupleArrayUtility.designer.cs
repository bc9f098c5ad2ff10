namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated {
    public static partial class TupleArrayUtility {
        private sealed partial class ag<Tin> {
            internal object[] Project869(Tin row) {
                var values = new object[869];
                for (int i = 0; i < values.Length; i++) {
                    values[i] = f[i].Invoke(row);
                }
                return values;
            }
        }
    }
}
