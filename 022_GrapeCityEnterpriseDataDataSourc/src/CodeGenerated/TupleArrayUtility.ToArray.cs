/*
 * Builds an object array from one input by applying each selector in a list, keeping list order.
 */
namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    using System;
    using System.Collections.Generic;
    using System.Linq;


    public static partial class TupleArrayUtility
    {
        public static object[] ToArray<Tin>(this Tin input, List<Func<Tin, object>> funcs)
        {
            // Each selector fills one slot, so an empty list yields an empty array.
            return funcs.Select(func => func.Invoke(input)).ToArray();
        }
    }
}
