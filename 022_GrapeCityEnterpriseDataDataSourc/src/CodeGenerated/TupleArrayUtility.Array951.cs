/*
 * Turns one input into a 951-element object array, filled slot by slot.
 */
namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
	public static partial class TupleArrayUtility
	{
		private sealed partial class ag<Tin>
		{
			internal object[] hds(Tin r)
			{
				var values = new object[951];
				for (int i = 0; i < values.Length; i++)
				{
					// Slot i holds the result of f[i] applied to r.
					values[i] = f[i](r);
				}
				return values;
			}
		}
	}
}
