/*
 * Fills a 691-slot object array, where slot i holds the result of f[i] called on r.
 */
namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
	public static partial class TupleArrayUtility
	{
		private sealed partial class ag<Tin>
		{
			internal object[] gts(Tin r)
			{
				var values = new object[691];
				for (int i = 0; i < values.Length; i++)
				{
					values[i] = f[i](r);
				}
				return values;
			}
		}
	}
}
