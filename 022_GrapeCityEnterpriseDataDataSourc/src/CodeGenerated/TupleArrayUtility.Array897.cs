/*
 * Builds an 897-slot object array where slot i holds f[i] applied to the input r.
 */
namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated;

public static partial class TupleArrayUtility
{
    private sealed partial class ag<Tin>
    {
        internal object[] ToArray897(Tin r)
        {
            var values = new object[897];
            // Index i picks both the slot and the f entry, so order is kept.
            for (var i = 0; i < values.Length; i++)
                values[i] = f[i](r);
            return values;
        }
    }
}
