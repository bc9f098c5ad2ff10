/*
 * Converts one input row into a new object array of exactly 983 slots, filled in index order.
 */
namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
	public static partial class TupleArrayUtility
	{
		private sealed partial class RowProjector<Tin>
		{
			internal object[] ToObjectArray(Tin r)
			{
				var values = new object[983];
				for (int i = 0; i < values.Length; i++)
				{
					values[i] = f[i](r);
				}
				// Each call allocates and returns a fresh array.
				return values;
			}
		}
	}
}
