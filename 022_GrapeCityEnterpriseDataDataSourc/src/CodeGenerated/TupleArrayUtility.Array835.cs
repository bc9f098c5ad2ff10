/*
 * Builds an 835-element object array by applying each selector in the list, by position, to the
 * same input value.
 */
using System;
using System.Collections.Generic;

namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    public static partial class TupleArrayUtility
    {
        internal static object[] ToArrayAll<Tin>(this Tin r, List<Func<Tin, object>> f)
        {
            var values = new object[835];
            // The list must hold at least 835 selectors; fewer throws ArgumentOutOfRangeException,
            // and any extra ones are ignored.
            for (int i = 0; i < values.Length; i++)
            {
                values[i] = f[i].Invoke(r);
            }
            return values;
        }
    }
}
