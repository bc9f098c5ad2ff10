/*
 * Turns one input value into an 820-element object array, filling it slot by slot.
 */
#pragma warning disable
using System.Runtime.CompilerServices;
namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
	public static partial class TupleArrayUtility
	{
		private sealed partial class ag<Tin>
		{
			internal object[] gyr(Tin r)
			{
				var values = new object[820];
				for (int index = 0; index < values.Length; index++)
				{
					// Slot i comes from f[index] applied to r, so f needs at least 820 entries.
					values[index] = f[index](r);
				}
				return values;
			}
		}
	}
}
