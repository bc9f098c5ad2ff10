/*
 * Builds a delegate that turns one input into an 800-slot object array, filling each slot from the
 * selector at the same index.
 */
namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    public static partial class TupleArrayUtility
    {
        static System.Func<Tin, object[]> CreateTupleFactory<Tin>(System.Collections.Generic.List<System.Func<Tin, object>> f)
        {
            return (r) =>
            {
                var values = new object[800];
                for (var i = 0; i < values.Length; i++)
                {
                    // The list needs at least 800 selectors; with fewer, the returned delegate
                    // throws when called, not when it is created.
                    values[i] = f[i].Invoke(r);
                }
                return values;
            };
        }
    }
}
