/*
 * Turns one input into an object array of 546 or 547 slots, filling each slot by invoking the
 * matching indexed entry on that input.
 */
using GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor;

namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
	public static partial class TupleArrayUtility
	{
		private sealed partial class ag<Tin>
		{
			internal object[] ToArray546(Tin r)
			{
				return Project(r, 546);
			}

			internal object[] ToArray547(Tin r)
			{
				return Project(r, 547);
			}

			/// <summary>
			/// Slot i holds entry i's result, in index order.
			/// </summary>
			private object[] Project(Tin r, int count)
			{
				object[] result = new object[count];
				for (int i = 0; i < count; i++)
				{
					result[i] = f[i].Invoke(r);
				}
				return result;
			}
		}
	}
	
}
