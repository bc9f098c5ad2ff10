/*
 * Builds a function that turns one input into a 779-element object array, filling each slot with
 * the matching selector's result.
 */
using System;
using System.Collections.Generic;
namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    public static partial class TupleArrayUtility
    {
        private static Func<Tin, object[]> CreateObjectArrayBuilder779<Tin>(List<Func<Tin, object>> f)
        {
            return r =>
            {
                var values = new object[779];
                for (int i = 0; i < values.Length; i++)
                {
                    // The list needs at least 779 selectors; a shorter list throws when the index
                    // runs past its end, and any extra selectors are ignored.
                    values[i] = f[i](r);
                }
                return values;
            };
        }
    }
}
