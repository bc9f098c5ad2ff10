/*
 * Builds, from a list of per-column extractor delegates, one delegate that turns an input row into
 * an object array holding each extractor's result in list order. Lists of 2 to 40 extractors get a
 * lambda with a fixed array initializer of exactly that length. Longer lists get a local function
 * that fills the array in a loop. Fewer than two extractors are rejected with an exception before
 * any delegate is built. The returned delegate holds a reference to the list and reads it on every
 * call, not once when it is built.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    /// <summary>
    /// Static helper with a single generic method; it holds no state of its own, so all state lives
    /// in the list captured by each returned delegate.
    /// </summary>
    public static class TupleArrayUtility
    {
        /// <summary>
        /// Picks the delegate shape from f.Count at the moment of this call. Example: with three
        /// extractors that return 1, "a" and null for a row r, the returned delegate yields the
        /// array {1, "a", null} for r. A null f fails on the first f.Count read with a
        /// NullReferenceException, because nothing checks it first. Each call of the returned
        /// delegate allocates a new array, so callers can keep or change the array without
        /// affecting later rows.
        /// </summary>
        public static Func<Tin, object[]> ExpandFactoryRow<Tin>(List<Func<Tin, object>> f)
        {
            // Zero or one extractor throws NotSupportedException, so a caller must pass at least
            // two columns; no delegate is returned in that case.
            if (f.Count <= 1)
            {
                throw new NotSupportedException("列数不能少于2");
            }
            else if (f.Count == 2)
            {
                // The array initializer runs the extractors left to right, f[0] before f[1], so
                // any side effects in the extractors happen in column order. If an extractor
                // throws, the exception leaves the delegate and no array is returned.
                return (r) => new object[] { f[0](r), f[1](r) };
            }
            else if (f.Count == 3)
            {
                // Same pattern as the two-column case: the array length is fixed by the literal,
                // not by the list's count when the delegate is invoked.
                return (r) => new object[] { f[0](r), f[1](r), f[2](r) };
            }
            else if (f.Count == 4)
            {
                // Every fixed branch indexes f on each invocation, so removing items from the list
                // after building makes a call throw ArgumentOutOfRangeException, while added items
                // are ignored.
                return (r) => new object[] { f[0](r), f[1](r), f[2](r), f[3](r) };
            }
            else if (f.Count == 5)
            {
                // The branches for 5 through 40 columns differ only in how many indexed calls the
                // initializer holds; the k-th element is always f[k](r).
                return (r) => new object[] { f[0](r), f[1](r), f[2](r), f[3](r), f[4](r) };
            }
            else if (f.Count == 6)
            {
                return (r) => new object[] { f[0](r), f[1](r), f[2](r), f[3](r), f[4](r), f[5](r) };
            }
            else if (f.Count == 7)
            {
                return (r) => new object[] { f[0](r), f[1](r), f[2](r), f[3](r), f[4](r), f[5](r), f[6](r) };
            }
            else if (f.Count == 8)
            {
                return (r) => new object[] { f[0](r), f[1](r), f[2](r), f[3](r), f[4](r), f[5](r), f[6](r), f[7](r) };
            }
            else if (f.Count == 9)
            {
                return (r) => new object[] { f[0](r), f[1](r), f[2](r), f[3](r), f[4](r), f[5](r), f[6](r), f[7](r), f[8](r) };
            }
            else if (f.Count == 10)
            {
                // Ten extractors give a ten-element array, indices 0 through 9, each filled by the
                // extractor at the same index.
                return (r) => new object[] { f[0](r), f[1](r), f[2](r), f[3](r), f[4](r), f[5](r), f[6](r), f[7](r), f[8](r), f[9](r) };
            }
            else if (f.Count == 11)
            {
                return (r) => new object[] { f[0](r), f[1](r), f[2](r), f[3](r), f[4](r), f[5](r), f[6](r), f[7](r), f[8](r), f[9](r), f[10](r) };
            }
            else if (f.Count == 12)
            {
                return (r) => new object[] { f[0](r), f[1](r), f[2](r), f[3](r), f[4](r), f[5](r), f[6](r), f[7](r), f[8](r), f[9](r), f[10](r), f[11](r) };
            }
            else if (f.Count == 13)
            {
                return (r) => new object[] { f[0](r), f[1](r), f[2](r), f[3](r), f[4](r), f[5](r), f[6](r), f[7](r), f[8](r), f[9](r), f[10](r), f[11](r), f[12](r) };
            }
            else if (f.Count == 14)
            {
                return (r) => new object[] { f[0](r), f[1](r), f[2](r), f[3](r), f[4](r), f[5](r), f[6](r), f[7](r), f[8](r), f[9](r), f[10](r), f[11](r), f[12](r), f[13](r) };
            }
            else if (f.Count == 15)
            {
                return (r) => new object[] { f[0](r), f[1](r), f[2](r), f[3](r), f[4](r), f[5](r), f[6](r), f[7](r), f[8](r), f[9](r), f[10](r), f[11](r), f[12](r), f[13](r), f[14](r) };
            }
            else if (f.Count == 16)
            {
                return (r) => new object[] { f[0](r), f[1](r), f[2](r), f[3](r), f[4](r), f[5](r), f[6](r), f[7](r), f[8](r), f[9](r), f[10](r), f[11](r), f[12](r), f[13](r), f[14](r), f[15](r) };
            }
            else if (f.Count == 17)
            {
                return (r) => new object[] { f[0](r), f[1](r), f[2](r), f[3](r), f[4](r), f[5](r), f[6](r), f[7](r), f[8](r), f[9](r), f[10](r), f[11](r), f[12](r), f[13](r), f[14](r), f[15](r), f[16](r) };
            }
            else if (f.Count == 18)
            {
                return (r) => new object[] { f[0](r), f[1](r), f[2](r), f[3](r), f[4](r), f[5](r), f[6](r), f[7](r), f[8](r), f[9](r), f[10](r), f[11](r), f[12](r), f[13](r), f[14](r), f[15](r), f[16](r), f[17](r) };
            }
            else if (f.Count == 19)
            {
                return (r) => new object[] { f[0](r), f[1](r), f[2](r), f[3](r), f[4](r), f[5](r), f[6](r), f[7](r), f[8](r), f[9](r), f[10](r), f[11](r), f[12](r), f[13](r), f[14](r), f[15](r), f[16](r), f[17](r), f[18](r) };
            }
            else if (f.Count == 20)
            {
                // Branch order matters only for readability: each test is an exact equality, so
                // exactly one branch matches a given count from 2 to 40.
                return (r) => new object[] { f[0](r), f[1](r), f[2](r), f[3](r), f[4](r), f[5](r), f[6](r), f[7](r), f[8](r), f[9](r), f[10](r), f[11](r), f[12](r), f[13](r), f[14](r), f[15](r), f[16](r), f[17](r), f[18](r), f[19](r) };
            }
            else if (f.Count == 21)
            {
                return (r) => new object[] { f[0](r), f[1](r), f[2](r), f[3](r), f[4](r), f[5](r), f[6](r), f[7](r), f[8](r), f[9](r), f[10](r), f[11](r), f[12](r), f[13](r), f[14](r), f[15](r), f[16](r), f[17](r), f[18](r), f[19](r), f[20](r) };
            }
            else if (f.Count == 22)
            {
                return (r) => new object[] { f[0](r), f[1](r), f[2](r), f[3](r), f[4](r), f[5](r), f[6](r), f[7](r), f[8](r), f[9](r), f[10](r), f[11](r), f[12](r), f[13](r), f[14](r), f[15](r), f[16](r), f[17](r), f[18](r), f[19](r), f[20](r), f[21](r) };
            }
            else if (f.Count == 23)
            {
                return (r) => new object[] { f[0](r), f[1](r), f[2](r), f[3](r), f[4](r), f[5](r), f[6](r), f[7](r), f[8](r), f[9](r), f[10](r), f[11](r), f[12](r), f[13](r), f[14](r), f[15](r), f[16](r), f[17](r), f[18](r), f[19](r), f[20](r), f[21](r), f[22](r) };
            }
            else if (f.Count == 24)
            {
                return (r) => new object[] { f[0](r), f[1](r), f[2](r), f[3](r), f[4](r), f[5](r), f[6](r), f[7](r), f[8](r), f[9](r), f[10](r), f[11](r), f[12](r), f[13](r), f[14](r), f[15](r), f[16](r), f[17](r), f[18](r), f[19](r), f[20](r), f[21](r), f[22](r), f[23](r) };
            }
            else if (f.Count == 25)
            {
                return (r) => new object[] { f[0](r), f[1](r), f[2](r), f[3](r), f[4](r), f[5](r), f[6](r), f[7](r), f[8](r), f[9](r), f[10](r), f[11](r), f[12](r), f[13](r), f[14](r), f[15](r), f[16](r), f[17](r), f[18](r), f[19](r), f[20](r), f[21](r), f[22](r), f[23](r), f[24](r) };
            }
            else if (f.Count == 26)
            {
                return (r) => new object[] { f[0](r), f[1](r), f[2](r), f[3](r), f[4](r), f[5](r), f[6](r), f[7](r), f[8](r), f[9](r), f[10](r), f[11](r), f[12](r), f[13](r), f[14](r), f[15](r), f[16](r), f[17](r), f[18](r), f[19](r), f[20](r), f[21](r), f[22](r), f[23](r), f[24](r), f[25](r) };
            }
            else if (f.Count == 27)
            {
                return (r) => new object[] { f[0](r), f[1](r), f[2](r), f[3](r), f[4](r), f[5](r), f[6](r), f[7](r), f[8](r), f[9](r), f[10](r), f[11](r), f[12](r), f[13](r), f[14](r), f[15](r), f[16](r), f[17](r), f[18](r), f[19](r), f[20](r), f[21](r), f[22](r), f[23](r), f[24](r), f[25](r), f[26](r) };
            }
            else if (f.Count == 28)
            {
                return (r) => new object[] { f[0](r), f[1](r), f[2](r), f[3](r), f[4](r), f[5](r), f[6](r), f[7](r), f[8](r), f[9](r), f[10](r), f[11](r), f[12](r), f[13](r), f[14](r), f[15](r), f[16](r), f[17](r), f[18](r), f[19](r), f[20](r), f[21](r), f[22](r), f[23](r), f[24](r), f[25](r), f[26](r), f[27](r) };
            }
            else if (f.Count == 29)
            {
                return (r) => new object[] { f[0](r), f[1](r), f[2](r), f[3](r), f[4](r), f[5](r), f[6](r), f[7](r), f[8](r), f[9](r), f[10](r), f[11](r), f[12](r), f[13](r), f[14](r), f[15](r), f[16](r), f[17](r), f[18](r), f[19](r), f[20](r), f[21](r), f[22](r), f[23](r), f[24](r), f[25](r), f[26](r), f[27](r), f[28](r) };
            }
            else if (f.Count == 30)
            {
                // Thirty extractors give a thirty-element array; the result position of a column
                // is its position in the list.
                return (r) => new object[] { f[0](r), f[1](r), f[2](r), f[3](r), f[4](r), f[5](r), f[6](r), f[7](r), f[8](r), f[9](r), f[10](r), f[11](r), f[12](r), f[13](r), f[14](r), f[15](r), f[16](r), f[17](r), f[18](r), f[19](r), f[20](r), f[21](r), f[22](r), f[23](r), f[24](r), f[25](r), f[26](r), f[27](r), f[28](r), f[29](r) };
            }
            else if (f.Count == 31)
            {
                return (r) => new object[] { f[0](r), f[1](r), f[2](r), f[3](r), f[4](r), f[5](r), f[6](r), f[7](r), f[8](r), f[9](r), f[10](r), f[11](r), f[12](r), f[13](r), f[14](r), f[15](r), f[16](r), f[17](r), f[18](r), f[19](r), f[20](r), f[21](r), f[22](r), f[23](r), f[24](r), f[25](r), f[26](r), f[27](r), f[28](r), f[29](r), f[30](r) };
            }
            else if (f.Count == 32)
            {
                return (r) => new object[] { f[0](r), f[1](r), f[2](r), f[3](r), f[4](r), f[5](r), f[6](r), f[7](r), f[8](r), f[9](r), f[10](r), f[11](r), f[12](r), f[13](r), f[14](r), f[15](r), f[16](r), f[17](r), f[18](r), f[19](r), f[20](r), f[21](r), f[22](r), f[23](r), f[24](r), f[25](r), f[26](r), f[27](r), f[28](r), f[29](r), f[30](r), f[31](r) };
            }
            else if (f.Count == 33)
            {
                return (r) => new object[] { f[0](r), f[1](r), f[2](r), f[3](r), f[4](r), f[5](r), f[6](r), f[7](r), f[8](r), f[9](r), f[10](r), f[11](r), f[12](r), f[13](r), f[14](r), f[15](r), f[16](r), f[17](r), f[18](r), f[19](r), f[20](r), f[21](r), f[22](r), f[23](r), f[24](r), f[25](r), f[26](r), f[27](r), f[28](r), f[29](r), f[30](r), f[31](r), f[32](r) };
            }
            else if (f.Count == 34)
            {
                return (r) => new object[] { f[0](r), f[1](r), f[2](r), f[3](r), f[4](r), f[5](r), f[6](r), f[7](r), f[8](r), f[9](r), f[10](r), f[11](r), f[12](r), f[13](r), f[14](r), f[15](r), f[16](r), f[17](r), f[18](r), f[19](r), f[20](r), f[21](r), f[22](r), f[23](r), f[24](r), f[25](r), f[26](r), f[27](r), f[28](r), f[29](r), f[30](r), f[31](r), f[32](r), f[33](r) };
            }
            else if (f.Count == 35)
            {
                return (r) => new object[] { f[0](r), f[1](r), f[2](r), f[3](r), f[4](r), f[5](r), f[6](r), f[7](r), f[8](r), f[9](r), f[10](r), f[11](r), f[12](r), f[13](r), f[14](r), f[15](r), f[16](r), f[17](r), f[18](r), f[19](r), f[20](r), f[21](r), f[22](r), f[23](r), f[24](r), f[25](r), f[26](r), f[27](r), f[28](r), f[29](r), f[30](r), f[31](r), f[32](r), f[33](r), f[34](r) };
            }
            else if (f.Count == 36)
            {
                return (r) => new object[] { f[0](r), f[1](r), f[2](r), f[3](r), f[4](r), f[5](r), f[6](r), f[7](r), f[8](r), f[9](r), f[10](r), f[11](r), f[12](r), f[13](r), f[14](r), f[15](r), f[16](r), f[17](r), f[18](r), f[19](r), f[20](r), f[21](r), f[22](r), f[23](r), f[24](r), f[25](r), f[26](r), f[27](r), f[28](r), f[29](r), f[30](r), f[31](r), f[32](r), f[33](r), f[34](r), f[35](r) };
            }
            else if (f.Count == 37)
            {
                return (r) => new object[] { f[0](r), f[1](r), f[2](r), f[3](r), f[4](r), f[5](r), f[6](r), f[7](r), f[8](r), f[9](r), f[10](r), f[11](r), f[12](r), f[13](r), f[14](r), f[15](r), f[16](r), f[17](r), f[18](r), f[19](r), f[20](r), f[21](r), f[22](r), f[23](r), f[24](r), f[25](r), f[26](r), f[27](r), f[28](r), f[29](r), f[30](r), f[31](r), f[32](r), f[33](r), f[34](r), f[35](r), f[36](r) };
            }
            else if (f.Count == 38)
            {
                return (r) => new object[] { f[0](r), f[1](r), f[2](r), f[3](r), f[4](r), f[5](r), f[6](r), f[7](r), f[8](r), f[9](r), f[10](r), f[11](r), f[12](r), f[13](r), f[14](r), f[15](r), f[16](r), f[17](r), f[18](r), f[19](r), f[20](r), f[21](r), f[22](r), f[23](r), f[24](r), f[25](r), f[26](r), f[27](r), f[28](r), f[29](r), f[30](r), f[31](r), f[32](r), f[33](r), f[34](r), f[35](r), f[36](r), f[37](r) };
            }
            else if (f.Count == 39)
            {
                return (r) => new object[] { f[0](r), f[1](r), f[2](r), f[3](r), f[4](r), f[5](r), f[6](r), f[7](r), f[8](r), f[9](r), f[10](r), f[11](r), f[12](r), f[13](r), f[14](r), f[15](r), f[16](r), f[17](r), f[18](r), f[19](r), f[20](r), f[21](r), f[22](r), f[23](r), f[24](r), f[25](r), f[26](r), f[27](r), f[28](r), f[29](r), f[30](r), f[31](r), f[32](r), f[33](r), f[34](r), f[35](r), f[36](r), f[37](r), f[38](r) };
            }
            else if (f.Count == 40)
            {
                // Forty is the largest count with a fixed initializer; a list of 41 or more falls
                // through to the loop below.
                return (r) => new object[] { f[0](r), f[1](r), f[2](r), f[3](r), f[4](r), f[5](r), f[6](r), f[7](r), f[8](r), f[9](r), f[10](r), f[11](r), f[12](r), f[13](r), f[14](r), f[15](r), f[16](r), f[17](r), f[18](r), f[19](r), f[20](r), f[21](r), f[22](r), f[23](r), f[24](r), f[25](r), f[26](r), f[27](r), f[28](r), f[29](r), f[30](r), f[31](r), f[32](r), f[33](r), f[34](r), f[35](r), f[36](r), f[37](r), f[38](r), f[39](r) };
            }
            else
            {
                // Local function used for every count above 40. Unlike the fixed branches, it
                // reads f.Count on each call, so the array length follows the list's length at
                // invocation time. Example: with 45 extractors, a call builds a 45-element array
                // and fills indices 0 through 44 in order.
                object[] m(Tin r) { 
                    // The array is sized from the current count before any extractor runs, so the
                    // loop below can never write past its end as long as the list is not changed
                    // during the call.
                    var res = new object[f.Count];
                    // Ascending index order keeps the same left-to-right extractor order as the
                    // fixed initializers, so side effects and results line up with the list.
                    for (int i=0; i < f.Count;++i)
                        {
                        // Invoke is the same call as f[i](r); a throwing extractor stops the loop,
                        // and the partly filled array is discarded along with the exception.
                        res[i] = f[i].Invoke(r);
                    }
                    // Each call returns its own new array, so results from separate rows never
                    // share storage.
                    return res;
                };
                // The method group converts to Func<Tin, object[]>, and the returned delegate
                // captures f just like the lambdas in the fixed branches.
                return m;
            }
        }
    }
}
