/*
 * Builds an 824-slot object array from one record, filling each slot in index order.
 */
namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
	public static partial class TupleArrayUtility
	{
		private sealed partial class ag<Tin>
		{
			internal object[] ToRow(Tin record)
			{
				object[] row = new object[824];
				for (int i = 0; i < row.Length; i++)
				{
					// Slot i takes the result of f[i] on the record, so f needs at least 824
					// entries.
					row[i] = f[i](record);
				}
				return row;
			}
		}
	}
}
