/*
 * Builds an 885-element object array from one input value, filling each slot with the result of
 * invoking the same-index entry of f on it.
 */
#nullable enable

using GrapeCity.Enterprise.Data.DataSource.Common.Json;

using GrapeCity.Enterprise.Data.DataSource.Common.Abstraction;

namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
	public static partial class TupleArrayUtility
	{
		#region nameof_TupleType_2
		private sealed partial class ag<Tin>
		{
			internal object[] ToArray885(Tin r)
			{
				var values = new object[885];
				for (int i = 0; i < values.Length; i++)
				{
					// Slot i takes the result of entry i, so the output order follows the order of
					// f.
					values[i] = f[i].Invoke(r);
				}
				return values;
			}
		}
		#endregion
	}
}
