/*
 * Builds object arrays of exactly 410 or 411 values from one input, filling slot i with the result
 * of invoking entry i of f on it.
 */
namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
	public static partial class TupleArrayUtility
	{
		private sealed partial class ag<Tin>
		{
			internal object[] gix(Tin r)
			{
				var values = new object[410];
				// The loop runs to the fixed array length, so f must hold at least that many
				// entries or indexing it throws.
				for (var i = 0; i < values.Length; i++)
				{
					values[i] = f[i].Invoke(r);
				}
				return values;
			}

			internal object[] giy(Tin r)
			{
				var values = new object[411];
				for (var i = 0; i < values.Length; i++)
				{
					values[i] = f[i].Invoke(r);
				}
				return values;
			}
		}
	}
}
