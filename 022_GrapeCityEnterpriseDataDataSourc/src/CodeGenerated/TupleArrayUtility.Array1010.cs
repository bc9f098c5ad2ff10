/*
 * Projects one input value into a new 1010-element object array, filling each slot by invoking the
 * matching entry of f.
 */
namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
	public static partial class TupleArrayUtility
	{
		private sealed partial class ArrayProjector1010<Tin>
		{
			internal object[] Project(Tin r)
			{
				var values = new object[1010];
				for (int i = 0; i < values.Length; i++)
				{
					// Entry i of f fills slot i, so f needs at least 1010 entries.
					values[i] = f[i].Invoke(r);
				}
				return values;
			}
		}
	}
}
