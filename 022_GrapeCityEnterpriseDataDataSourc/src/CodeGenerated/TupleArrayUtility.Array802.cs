/*
 * Builds an 802-slot object array, filling each slot i with f[i] invoked on the same input r.
 */
namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
	public static partial class TupleArrayUtility
	{
		private sealed partial class ag<Tin>
		{
			internal object[] Evaluate802(Tin r)
			{
				object[] values = new object[802];
				for (int i = 0; i < values.Length; i++)
				{
					values[i] = f[i].Invoke(r);
				}
				return values;
			}
		}
	}
}
