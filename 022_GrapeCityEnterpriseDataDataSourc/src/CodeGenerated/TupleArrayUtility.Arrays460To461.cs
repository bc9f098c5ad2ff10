/*
 * Fills an object array of length 460 or 461 by calling f[i] on one input for each index i and
 * storing each result at the same index.
 */
using System;
using System.Reflection.Emit;

namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    public static partial class TupleArrayUtility
    {
        
        #region 257
		
		private sealed partial class ag<Tin>
		{
			internal Object[] gkv(Tin r)
			{
				var values = new Object[460];
				for (int i = 0; i < values.Length; i++)
				{
					// f must have at least as many entries as values, or indexing throws.
					values[i] = f[i](r);
				}
				return values;
			}
			internal Object[] gkw(Tin r)
			{
				var values = new Object[461];
				for (int i = 0; i < values.Length; i++)
				{
					values[i] = f[i](r);
				}
				return values;
			}
      
      #endregion
		}
    }
}
