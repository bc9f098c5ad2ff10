/*
 * Turns a list of per-field accessor functions into one delegate that builds an object array from
 * a single input. Pick selects a case by the requested field count and returns a closure that
 * calls the first N functions on the same input, in list order, and stores each result at the
 * matching index. Only counts 1 through 21, 420 and 421 have cases; any other count throws at
 * once, before any delegate exists.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    public static class TupleArrayUtility
    {
        /// <summary>
        /// The list must hold at least as many functions as the requested count. Entries past that
        /// count are ignored. The closure captures the list itself rather than a copy, so later
        /// changes to the list affect what the delegate returns.
        /// </summary>
        public static Func<Tin, object[]> Pick<Tin>(int metaDataListCountForSubClass, List<Func<Tin, object>> f)
        {
            // The count is checked here, when Pick is called, but the functions in the list run
            // only when the returned delegate is invoked.
            switch (metaDataListCountForSubClass)
            {
                // Each fixed case evaluates f[0] through f[N-1] left to right. For example, with
                // count 3 and f = [a, b, c], calling the delegate on r yields {a(r), b(r), c(r)}.
                // A list shorter than the count throws ArgumentOutOfRangeException when the
                // delegate runs.
                case 1: return r => new object[1] {f[0](r) };
                case 2: return r => new object[2] {f[0](r), f[1](r) };
                case 3: return r => new object[3] {f[0](r), f[1](r), f[2](r) };
                case 4: return r => new object[4] {f[0](r), f[1](r), f[2](r), f[3](r) };
                case 5: return r => new object[5] {f[0](r), f[1](r), f[2](r), f[3](r), f[4](r) };
                case 6: return r => new object[6] {f[0](r), f[1](r), f[2](r), f[3](r), f[4](r), f[5](r) };
                case 7: return r => new object[7] {f[0](r), f[1](r), f[2](r), f[3](r), f[4](r), f[5](r), f[6](r) };
                case 8: return r => new object[8] {f[0](r), f[1](r), f[2](r), f[3](r), f[4](r), f[5](r), f[6](r), f[7](r) };
                case 9: return r => new object[9] {f[0](r), f[1](r), f[2](r), f[3](r), f[4](r), f[5](r), f[6](r), f[7](r), f[8](r) };
                case 10: return r => new object[10] {f[0](r), f[1](r), f[2](r), f[3](r), f[4](r), f[5](r), f[6](r), f[7](r), f[8](r), f[9](r) };
                case 11: return r => new object[11] {f[0](r), f[1](r), f[2](r), f[3](r), f[4](r), f[5](r), f[6](r), f[7](r), f[8](r), f[9](r), f[10](r) };
                case 12: return r => new object[12] {f[0](r), f[1](r), f[2](r), f[3](r), f[4](r), f[5](r), f[6](r), f[7](r), f[8](r), f[9](r), f[10](r), f[11](r) };
                case 13: return r => new object[13] {f[0](r), f[1](r), f[2](r), f[3](r), f[4](r), f[5](r), f[6](r), f[7](r), f[8](r), f[9](r), f[10](r), f[11](r), f[12](r) };
                case 14: return r => new object[14] {f[0](r), f[1](r), f[2](r), f[3](r), f[4](r), f[5](r), f[6](r), f[7](r), f[8](r), f[9](r), f[10](r), f[11](r), f[12](r), f[13](r) };
                case 15: return r => new object[15] {f[0](r), f[1](r), f[2](r), f[3](r), f[4](r), f[5](r), f[6](r), f[7](r), f[8](r), f[9](r), f[10](r), f[11](r), f[12](r), f[13](r), f[14](r) };
                case 16: return r => new object[16] {f[0](r), f[1](r), f[2](r), f[3](r), f[4](r), f[5](r), f[6](r), f[7](r), f[8](r), f[9](r), f[10](r), f[11](r), f[12](r), f[13](r), f[14](r), f[15](r) };
                case 17: return r => new object[17] {f[0](r), f[1](r), f[2](r), f[3](r), f[4](r), f[5](r), f[6](r), f[7](r), f[8](r), f[9](r), f[10](r), f[11](r), f[12](r), f[13](r), f[14](r), f[15](r), f[16](r) };
                case 18: return r => new object[18] {f[0](r), f[1](r), f[2](r), f[3](r), f[4](r), f[5](r), f[6](r), f[7](r), f[8](r), f[9](r), f[10](r), f[11](r), f[12](r), f[13](r), f[14](r), f[15](r), f[16](r), f[17](r) };
                case 19: return r => new object[19] {f[0](r), f[1](r), f[2](r), f[3](r), f[4](r), f[5](r), f[6](r), f[7](r), f[8](r), f[9](r), f[10](r), f[11](r), f[12](r), f[13](r), f[14](r), f[15](r), f[16](r), f[17](r), f[18](r) };
                case 20: return r => new object[20] {f[0](r), f[1](r), f[2](r), f[3](r), f[4](r), f[5](r), f[6](r), f[7](r), f[8](r), f[9](r), f[10](r), f[11](r), f[12](r), f[13](r), f[14](r), f[15](r), f[16](r), f[17](r), f[18](r), f[19](r) };
                case 21: return r => new object[21] {f[0](r), f[1](r), f[2](r), f[3](r), f[4](r), f[5](r), f[6](r), f[7](r), f[8](r), f[9](r), f[10](r), f[11](r), f[12](r), f[13](r), f[14](r), f[15](r), f[16](r), f[17](r), f[18](r), f[19](r), f[20](r) };
                // These two large counts index through Enumerable.Range and LINQ instead of a
                // written-out initializer, and the result has the same index-for-index layout.
                case 420: return r => Enumerable.Range(0, 420).Select(i => f[i](r)).ToArray();
                case 421: return r => Enumerable.Range(0, 421).Select(i => f[i](r)).ToArray();
                // Zero, negative and unlisted counts all land here. The message reports f.Count,
                // the length of the list, rather than the count passed in.
                default: throw new NotSupportedException("not supported tuple field count("+ f.Count + ") in TupleArrayUtility");
            }
        }
    }
}
