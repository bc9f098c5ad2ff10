/*
 * Builds a 687-element object array by applying each mapper, by position, to one input.
 */
#nullable enable
using System;
using System.Collections.Generic;

namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    public static partial class TupleArrayUtility
    {
        public static object[] ConvertToArray<Tin>(Tin input, List<Func<Tin, object>> mapers)
        {
            var values = new object[687];
            for (int i = 0; i < values.Length; i++)
            {
                // mapers needs at least 687 entries; fewer throws ArgumentOutOfRangeException,
                // extras are ignored.
                values[i] = mapers[i](input);
            }
            return values;
        }
    }
}
