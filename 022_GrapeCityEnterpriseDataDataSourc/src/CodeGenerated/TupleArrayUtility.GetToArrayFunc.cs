/*
 * Turns a list of per-field extractor delegates into one delegate that builds an object array from
 * an input. Each extractor is called in list order, so element i of the array holds the result of
 * list[i]. Only counts 0 through 14 and 707 are handled, and any other count throws when the
 * converter is requested, not when it runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    public static class TupleArrayUtility
    {
        /// <summary>
        /// The returned lambdas capture the list itself, not a copy. The list must therefore keep
        /// at least its original count of entries while the delegate is in use, and replacing an
        /// entry changes what later calls return.
        /// </summary>
        public static Func<Tin,object[]> GetToArrayFunc<Tin>(List<Func<Tin, object>> list)
        {
            switch (list.Count)
            {
                case 0:
                    // An empty list yields null rather than a delegate that produces an empty
                    // array, so callers must check before invoking.
                    return null;
                case 1:
                    return r => new object[] { list[0](r) };
                case 2:
                    // For example, with two extractors returning 5 and "a", the delegate returns {
                    // 5, "a" }.
                    return r => new object[] { list[0](r), list[1](r) };
                case 3:
                    return r => new object[] { list[0](r), list[1](r), list[2](r) };
                case 4:
                    return r => new object[] { list[0](r), list[1](r), list[2](r), list[3](r) };
                case 5:
                    return r => new object[] { list[0](r), list[1](r), list[2](r), list[3](r), list[4](r) };
                case 6:
                    return r => new object[] { list[0](r), list[1](r), list[2](r), list[3](r), list[4](r), list[5](r) };
                case 7:
                    return r => new object[] { list[0](r), list[1](r), list[2](r), list[3](r), list[4](r), list[5](r), list[6](r) };
                case 8:
                    return r => new object[] { list[0](r), list[1](r), list[2](r), list[3](r), list[4](r), list[5](r), list[6](r), list[7](r) };
                case 9:
                    return r => new object[] { list[0](r), list[1](r), list[2](r), list[3](r), list[4](r), list[5](r), list[6](r), list[7](r), list[8](r) };
                case 10:
                    return r => new object[] { list[0](r), list[1](r), list[2](r), list[3](r), list[4](r), list[5](r), list[6](r), list[7](r), list[8](r), list[9](r) };
                case 11:
                    return r => new object[] { list[0](r), list[1](r), list[2](r), list[3](r), list[4](r), list[5](r), list[6](r), list[7](r), list[8](r), list[9](r), list[10](r) };
                case 12:
                    return r => new object[] { list[0](r), list[1](r), list[2](r), list[3](r), list[4](r), list[5](r), list[6](r), list[7](r), list[8](r), list[9](r), list[10](r), list[11](r) };
                case 13:
                    return r => new object[] { list[0](r), list[1](r), list[2](r), list[3](r), list[4](r), list[5](r), list[6](r), list[7](r), list[8](r), list[9](r), list[10](r), list[11](r), list[12](r) };
                case 14:
                    return r => new object[] { list[0](r), list[1](r), list[2](r), list[3](r), list[4](r), list[5](r), list[6](r), list[7](r), list[8](r), list[9](r), list[10](r), list[11](r), list[12](r), list[13](r) };
                case 707:
                    // Each call builds the array through LINQ, evaluating list[0] through
                    // list[706] in order.
                    return r => Enumerable.Range(0, 707).Select(p => list[p](r)).ToArray();
                default:
                    // Reached for counts 15 through 706 and for any count above 707.
                    throw new Exception("list长度超出范围");
            }
        }
    }
}
