/*
 * Builds a function that turns one input into an object array, element i being the result of the
 * i-th function in the list; exactly 867 functions take an indexed loop, any other count takes
 * LINQ.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    public static partial class TupleArrayUtility
    {
        public static Func<Tin, object[]> ConvertArrayObjectFunctionToTupleFunction<Tin>(List<Func<Tin, object>> innerFuncs)
        {
            switch (innerFuncs.Count)
            {
                case 867:
                    // The list is captured by reference, so it must still hold 867 entries when
                    // the function runs.
                    return r =>
                    {
                        var values = new object[867];
                        for (int i = 0; i < values.Length; i++)
                        {
                            values[i] = innerFuncs[i](r);
                        }
                        return values;
                    };
                default:
                    // Reads the list at each call; an empty list yields an empty array.
                    return r => innerFuncs.Select(func => func(r)).ToArray();
            }
        }
    }
}
