/*
 * Turns one row of any type into an object array by calling a list of accessor delegates on it,
 * one array slot per delegate, in list order. The single generic method switches on the delegate
 * count. Counts of one through thirty are written out as fixed array initializers, larger counts
 * fall through to an indexed loop, and zero yields the shared empty array. Every path keeps the
 * same element order, so callers can treat slot i as the value of getters[i] whichever branch ran.
 * No state is kept between calls, and each call reads only its two arguments.
 */
using System;
using System.Collections.Generic;

namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    public static partial class TupleArrayUtility
    {
        /// <summary>
        /// Returns an array whose element i is getters[i](row). For example, take getters {r =&gt;
        /// r.Id, r =&gt; r.Name} and a row whose Id is 7 and Name is "A": the count is 2, case 2
        /// runs, and the result is {7, "A"]. The 7 is already boxed by the delegate because each
        /// getter returns object. The row is passed to every delegate unchanged, so a null row
        /// reaches them as null. If any delegate throws, the exception leaves this method and no
        /// partial array is returned.
        /// </summary>
        public static object[] CreateValues<Tin>(Tin row, List<Func<Tin, object>> getters)
        {
            // The list's count picks the branch. A null list fails here with
            // NullReferenceException before any delegate runs.
            switch (getters.Count)
            {
                // Zero getters returns Array.Empty<object>(), a single cached instance shared by
                // every caller, rather than a fresh array. Its length is zero, so nothing can be
                // written into it, but two empty results compared by reference are the same
                // object.
                case 0:
                    return Array.Empty<object>();
                // Each fixed case builds an object[] through new[], with the element type inferred
                // as object from the delegates' return type. Array initializer elements are
                // evaluated left to right, so getters[0] runs first, matching the loop's ascending
                // order.
                case 1:
                    return new[] { getters[0](row) };
                // The fixed cases differ only in length: case n lists getters[0] through getters[n
                // - 1]. A change to how one element is produced must be repeated in all thirty
                // cases and in the loop below, or results will differ depending on the column
                // count.
                case 2:
                    return new[] { getters[0](row), getters[1](row) };
                case 3:
                    return new[] { getters[0](row), getters[1](row), getters[2](row) };
                case 4:
                    return new[] { getters[0](row), getters[1](row), getters[2](row), getters[3](row) };
                case 5:
                    return new[] { getters[0](row), getters[1](row), getters[2](row), getters[3](row), getters[4](row) };
                case 6:
                    return new[] { getters[0](row), getters[1](row), getters[2](row), getters[3](row), getters[4](row), getters[5](row) };
                case 7:
                    return new[] { getters[0](row), getters[1](row), getters[2](row), getters[3](row), getters[4](row), getters[5](row), getters[6](row) };
                case 8:
                    return new[] { getters[0](row), getters[1](row), getters[2](row), getters[3](row), getters[4](row), getters[5](row), getters[6](row), getters[7](row) };
                case 9:
                    return new[] { getters[0](row), getters[1](row), getters[2](row), getters[3](row), getters[4](row), getters[5](row), getters[6](row), getters[7](row), getters[8](row) };
                case 10:
                    return new[] { getters[0](row), getters[1](row), getters[2](row), getters[3](row), getters[4](row), getters[5](row), getters[6](row), getters[7](row), getters[8](row), getters[9](row) };
                case 11:
                    return new[] { getters[0](row), getters[1](row), getters[2](row), getters[3](row), getters[4](row), getters[5](row), getters[6](row), getters[7](row), getters[8](row), getters[9](row), getters[10](row) };
                case 12:
                    return new[] { getters[0](row), getters[1](row), getters[2](row), getters[3](row), getters[4](row), getters[5](row), getters[6](row), getters[7](row), getters[8](row), getters[9](row), getters[10](row), getters[11](row) };
                case 13:
                    return new[] { getters[0](row), getters[1](row), getters[2](row), getters[3](row), getters[4](row), getters[5](row), getters[6](row), getters[7](row), getters[8](row), getters[9](row), getters[10](row), getters[11](row), getters[12](row) };
                case 14:
                    return new[] { getters[0](row), getters[1](row), getters[2](row), getters[3](row), getters[4](row), getters[5](row), getters[6](row), getters[7](row), getters[8](row), getters[9](row), getters[10](row), getters[11](row), getters[12](row), getters[13](row) };
                case 15:
                    return new[] { getters[0](row), getters[1](row), getters[2](row), getters[3](row), getters[4](row), getters[5](row), getters[6](row), getters[7](row), getters[8](row), getters[9](row), getters[10](row), getters[11](row), getters[12](row), getters[13](row), getters[14](row) };
                // A null delegate in the list fails with NullReferenceException when its slot is
                // reached, after the delegates before it have already been called on the row.
                case 16:
                    return new[] { getters[0](row), getters[1](row), getters[2](row), getters[3](row), getters[4](row), getters[5](row), getters[6](row), getters[7](row), getters[8](row), getters[9](row), getters[10](row), getters[11](row), getters[12](row), getters[13](row), getters[14](row), getters[15](row) };
                case 17:
                    return new[] { getters[0](row), getters[1](row), getters[2](row), getters[3](row), getters[4](row), getters[5](row), getters[6](row), getters[7](row), getters[8](row), getters[9](row), getters[10](row), getters[11](row), getters[12](row), getters[13](row), getters[14](row), getters[15](row), getters[16](row) };
                case 18:
                    return new[] { getters[0](row), getters[1](row), getters[2](row), getters[3](row), getters[4](row), getters[5](row), getters[6](row), getters[7](row), getters[8](row), getters[9](row), getters[10](row), getters[11](row), getters[12](row), getters[13](row), getters[14](row), getters[15](row), getters[16](row), getters[17](row) };
                case 19:
                    return new[] { getters[0](row), getters[1](row), getters[2](row), getters[3](row), getters[4](row), getters[5](row), getters[6](row), getters[7](row), getters[8](row), getters[9](row), getters[10](row), getters[11](row), getters[12](row), getters[13](row), getters[14](row), getters[15](row), getters[16](row), getters[17](row), getters[18](row) };
                case 20:
                    return new[] { getters[0](row), getters[1](row), getters[2](row), getters[3](row), getters[4](row), getters[5](row), getters[6](row), getters[7](row), getters[8](row), getters[9](row), getters[10](row), getters[11](row), getters[12](row), getters[13](row), getters[14](row), getters[15](row), getters[16](row), getters[17](row), getters[18](row), getters[19](row) };
                case 21:
                    return new[] { getters[0](row), getters[1](row), getters[2](row), getters[3](row), getters[4](row), getters[5](row), getters[6](row), getters[7](row), getters[8](row), getters[9](row), getters[10](row), getters[11](row), getters[12](row), getters[13](row), getters[14](row), getters[15](row), getters[16](row), getters[17](row), getters[18](row), getters[19](row), getters[20](row) };
                case 22:
                    return new[] { getters[0](row), getters[1](row), getters[2](row), getters[3](row), getters[4](row), getters[5](row), getters[6](row), getters[7](row), getters[8](row), getters[9](row), getters[10](row), getters[11](row), getters[12](row), getters[13](row), getters[14](row), getters[15](row), getters[16](row), getters[17](row), getters[18](row), getters[19](row), getters[20](row), getters[21](row) };
                case 23:
                    return new[] { getters[0](row), getters[1](row), getters[2](row), getters[3](row), getters[4](row), getters[5](row), getters[6](row), getters[7](row), getters[8](row), getters[9](row), getters[10](row), getters[11](row), getters[12](row), getters[13](row), getters[14](row), getters[15](row), getters[16](row), getters[17](row), getters[18](row), getters[19](row), getters[20](row), getters[21](row), getters[22](row) };
                case 24:
                    return new[] { getters[0](row), getters[1](row), getters[2](row), getters[3](row), getters[4](row), getters[5](row), getters[6](row), getters[7](row), getters[8](row), getters[9](row), getters[10](row), getters[11](row), getters[12](row), getters[13](row), getters[14](row), getters[15](row), getters[16](row), getters[17](row), getters[18](row), getters[19](row), getters[20](row), getters[21](row), getters[22](row), getters[23](row) };
                case 25:
                    return new[] { getters[0](row), getters[1](row), getters[2](row), getters[3](row), getters[4](row), getters[5](row), getters[6](row), getters[7](row), getters[8](row), getters[9](row), getters[10](row), getters[11](row), getters[12](row), getters[13](row), getters[14](row), getters[15](row), getters[16](row), getters[17](row), getters[18](row), getters[19](row), getters[20](row), getters[21](row), getters[22](row), getters[23](row), getters[24](row) };
                case 26:
                    return new[] { getters[0](row), getters[1](row), getters[2](row), getters[3](row), getters[4](row), getters[5](row), getters[6](row), getters[7](row), getters[8](row), getters[9](row), getters[10](row), getters[11](row), getters[12](row), getters[13](row), getters[14](row), getters[15](row), getters[16](row), getters[17](row), getters[18](row), getters[19](row), getters[20](row), getters[21](row), getters[22](row), getters[23](row), getters[24](row), getters[25](row) };
                case 27:
                    return new[] { getters[0](row), getters[1](row), getters[2](row), getters[3](row), getters[4](row), getters[5](row), getters[6](row), getters[7](row), getters[8](row), getters[9](row), getters[10](row), getters[11](row), getters[12](row), getters[13](row), getters[14](row), getters[15](row), getters[16](row), getters[17](row), getters[18](row), getters[19](row), getters[20](row), getters[21](row), getters[22](row), getters[23](row), getters[24](row), getters[25](row), getters[26](row) };
                case 28:
                    return new[] { getters[0](row), getters[1](row), getters[2](row), getters[3](row), getters[4](row), getters[5](row), getters[6](row), getters[7](row), getters[8](row), getters[9](row), getters[10](row), getters[11](row), getters[12](row), getters[13](row), getters[14](row), getters[15](row), getters[16](row), getters[17](row), getters[18](row), getters[19](row), getters[20](row), getters[21](row), getters[22](row), getters[23](row), getters[24](row), getters[25](row), getters[26](row), getters[27](row) };
                case 29:
                    return new[] { getters[0](row), getters[1](row), getters[2](row), getters[3](row), getters[4](row), getters[5](row), getters[6](row), getters[7](row), getters[8](row), getters[9](row), getters[10](row), getters[11](row), getters[12](row), getters[13](row), getters[14](row), getters[15](row), getters[16](row), getters[17](row), getters[18](row), getters[19](row), getters[20](row), getters[21](row), getters[22](row), getters[23](row), getters[24](row), getters[25](row), getters[26](row), getters[27](row), getters[28](row) };
                // Thirty is the last written-out count, so a list of 31 delegates goes to the
                // default branch.
                case 30:
                    return new[] { getters[0](row), getters[1](row), getters[2](row), getters[3](row), getters[4](row), getters[5](row), getters[6](row), getters[7](row), getters[8](row), getters[9](row), getters[10](row), getters[11](row), getters[12](row), getters[13](row), getters[14](row), getters[15](row), getters[16](row), getters[17](row), getters[18](row), getters[19](row), getters[20](row), getters[21](row), getters[22](row), getters[23](row), getters[24](row), getters[25](row), getters[26](row), getters[27](row), getters[28](row), getters[29](row) };
                // Counts above thirty fill the array by index. With 31 getters, count is 31, the
                // array has slots 0 to 30, and the loop calls each getter exactly once in
                // ascending order.
                default:
                    {
                        // The count is read once here and fixes both the array length and the loop
                        // bound, so the loop does not re-read getters.Count on each pass.
                        int count = getters.Count;
                        var values = new object[count];
                        // Each slot is assigned only after its getter returns. If a getter throws
                        // partway through, the half-filled array is dropped along with the
                        // exception.
                        for (int i = 0; i < count; ++i)
                            values[i] = getters[i](row);
                        // Like the fixed cases, this array is newly allocated on each call. A
                        // caller may keep or modify it without affecting any other call's result.
                        return values;
                    }
            }
        }
    }
}
