/*
 * Turns one input value into an object array by running extractor delegates on it, one result slot
 * per delegate in index order. TupleToObjectList builds the array directly for one to five
 * delegates and falls back to LINQ otherwise. BuildExtractor815 returns a closure that fills a
 * fixed 815-slot array. The methods share no state.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    public static class TupleArrayUtility
    {
        public static object[] TupleToObjectList<Tin>(Tin arg1, Func<Tin, object>[] ExtractFunction, int type)
        {
            // A null delegate array throws here, before any delegate runs.
            if(ExtractFunction.Length==1)
            {
                return new object[] { ExtractFunction[0](arg1) };
            }
            else if (ExtractFunction.Length == 2)
            {
                return new object[] { ExtractFunction[0](arg1), ExtractFunction[1](arg1) };
            }
            else if (ExtractFunction.Length == 3)
            {
                return new object[] { ExtractFunction[0](arg1), ExtractFunction[1](arg1),ExtractFunction[2](arg1) };
            }
            else if (ExtractFunction.Length == 4)
            {
                return new object[] { ExtractFunction[0](arg1), ExtractFunction[1](arg1), ExtractFunction[2](arg1), ExtractFunction[3](arg1) };
            }
            else if (ExtractFunction.Length == 5)
            {
                return new object[] { ExtractFunction[0](arg1), ExtractFunction[1](arg1), ExtractFunction[2](arg1), ExtractFunction[3](arg1),ExtractFunction[4](arg1) };
            }
            else
            {
                switch (type)
                {
                    default:
                        // Every value of type reaches this default branch. An empty delegate array
                        // also lands here and yields an empty array.
                        return ExtractFunction.Select(r => r(arg1)).ToArray();
                }
            }
        }

        /// <summary>
        /// Only the first 815 delegates are used. A shorter list fails with
        /// ArgumentOutOfRangeException when the returned function runs, not when it is built.
        /// </summary>
        internal static Func<Tin, object[]> BuildExtractor815<Tin>(List<Func<Tin, object>> extractFunctions)
        {
            return r =>
            {
                // Each call allocates its own array, so results from separate calls never share
                // storage.
                var result = new object[815];
                for (int i = 0; i < 815; i++)
                {
                    result[i] = extractFunctions[i](r);
                }
                return result;
            };
        }
    }
}
