/*
 * Projects one input row into a fixed array of 614 object values.
 */
namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
	public static partial class TupleArrayUtility
	{
		private sealed partial class SelectorClosure<Tin>
		{
			internal object[] Select614(Tin row)
			{
				var values = new object[614];
				for (int i = 0; i < values.Length; i++)
				{
					// Slot i holds the result of invoking entry i of f on the same row.
					values[i] = f[i].Invoke(row);
				}
				return values;
			}
		}
	}
}
