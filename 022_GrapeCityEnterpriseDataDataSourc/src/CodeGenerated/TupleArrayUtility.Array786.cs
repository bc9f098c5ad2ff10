/*
 * Builds a fixed 786-slot object array from one input value, filling each slot in index order with
 * the matching indexed call applied to that input.
 */
namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    public static partial class TupleArrayUtility
    {
        #region Implementation

        #region template

        private sealed partial class ValueArrayBuilder<Tin>
        {
            internal object[] ToArray786(Tin r)
            {
                var values = new object[786];
                for (var i = 0; i < values.Length; i++)
                {
                    // If any call throws, the loop stops and no array is returned.
                    values[i] = f[i](r);
                }
                return values;
            }
        }

        #endregion
        #endregion

    }
}
