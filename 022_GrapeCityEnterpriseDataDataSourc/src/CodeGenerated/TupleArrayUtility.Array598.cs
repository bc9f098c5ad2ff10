/*
 * Builds a 598-slot object array from one input by calling f[i] on it for each slot in order.
 */
namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    public static partial class TupleArrayUtility
    {
    	private sealed partial class GetterClosure<Tin>
    	{
    		internal object[] BuildRow598(Tin r)
    		{
    			const int width = 598;
    			object[] row = new object[width];
    			for (int i = 0; i < width; i++)
    			{
    				// Slot i holds the result of f[i]; if f has fewer than 598 entries, indexing
    				// it throws here.
    				row[i] = f[i](r);
    			}

    			return row;
    		}
    	}
    }
}
