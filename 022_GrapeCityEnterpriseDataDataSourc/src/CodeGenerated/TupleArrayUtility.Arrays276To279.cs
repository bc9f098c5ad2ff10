/*
 * Builds object arrays of fixed lengths 276 through 279 from one input value r. Each method
 * allocates an array of its own size and fills slot i with the result of calling f[i] on r, in
 * ascending index order.
 */
namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    public static partial class TupleArrayUtility
    {
        private sealed partial class TupleArrayBuilder<Tin>
        {
            internal object[] GetArray276(Tin r)
            {
                // The method fixes the length, not f. So f must have at least 276 entries, and any
                // entries past index 275 are ignored.
                var result = new object[276];
                for (int i = 0; i < result.Length; ++i)
                {
                    // Slot i always receives f[i] applied to the same r, keeping positions aligned
                    // with f.
                    result[i] = f[i](r);
                }
                return result;
            }

            internal object[] GetArray277(Tin r)
            {
                var result = new object[277];
                for (int i = 0; i < result.Length; ++i)
                {
                    result[i] = f[i](r);
                }
                return result;
            }

            internal object[] GetArray278(Tin r)
            {
                var result = new object[278];
                for (int i = 0; i < result.Length; ++i)
                {
                    result[i] = f[i](r);
                }
                return result;
            }

            internal object[] GetArray279(Tin r)
            {
                // The 279-slot variant works the same way and needs at least 279 entries in f.
                var result = new object[279];
                for (int i = 0; i < result.Length; ++i)
                {
                    result[i] = f[i](r);
                }
                return result;
            }
        }
    }
}
