/*
 * Turns one input value into a 750-slot object array, one slot per column.
 */
namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
	/// <summary>
	/// 对元组序列进行序列化
	/// </summary>
	public static partial class TupleArrayUtility
	{
		private sealed partial class ag<Tin>
		{
			private const int ColumnCount = 750;

			internal object[] ToRow(Tin r)
			{
				object[] row = new object[ColumnCount];
				// Slot i receives the result for column i, keeping the original column order.
				for (int i = 0; i < ColumnCount; i++)
				{
					row[i] = f[i](r);
				}
				return row;
			}
		}
	}
}
