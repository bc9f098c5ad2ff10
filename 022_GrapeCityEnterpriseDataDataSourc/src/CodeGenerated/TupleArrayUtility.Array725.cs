/*
 * Builds a fixed 725-element object array from one row, filling each slot in ascending index
 * order.
 */
namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
public static partial class TupleArrayUtility
{
    private sealed partial class ag<Tin>
    {
        internal object[] GetValues(Tin row){
        var values = new object[725];
        // Slot i holds the result of f[i] for this row.
        for (int i = 0; i < values.Length; i++) values[i] = f[i].Invoke(row);
        return values;}}
}
}
