/*
 * Builds an 828-slot object array from one input, filling slot i with entry i of f applied to it.
 */
#pragma warning disable CS1591

namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
	public static partial class TupleArrayUtility
	{
		private sealed partial class ag<Tin>
		{
			internal object[] Project(Tin r)
			{
				// The length is fixed at 828, so f must have at least that many entries.
				object[] values = new object[828];
				for (int i = 0; i < values.Length; i++)
				{
					values[i] = f[i](r);
				}
				return values;
			}
		}
	}
}
