// ReSharper disable once CheckNamespace
namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    public static partial class TupleArrayUtility
    {
        private sealed partial class ag<Tin>
        {
            /// <summary>
            /// Builds a 580-slot array in index order, where slot i holds the result of f[i]
            /// applied to r.
            /// </summary>
            internal object[] ToObjectArray580(Tin r)
            {
                var values = new object[580];
                // The loop is bounded by the array's own length, so the size set on the line above
                // fixes how many entries of f are read.
                for (var index = 0; index < values.Length; index++)
                {
                    values[index] = f[index](r);
                }
                return values;
            }

            /// <summary>
            /// Works the same as the 580 version, with one more slot.
            /// </summary>
            internal object[] ToObjectArray581(Tin r)
            {
                var values = new object[581];
                for (var index = 0; index < values.Length; index++)
                {
                    values[index] = f[index](r);
                }
                return values;
            }
        }
    }
}
