/*
 * Builds a delegate that turns one input value into an object array by running a list of per-field
 * functions on it. The caller passes the number of fields to read and the functions. One switch
 * case exists for each count from 1 to 45, and each case returns a delegate that writes exactly
 * that many results into a new array. Any other count throws before a delegate is made. The list
 * is read only when the returned delegate runs, not while it is being built, so the list's
 * contents at call time decide what each field holds.
 */
using System;
using System.Collections.Generic;

namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    public static partial class TupleArrayUtility 
    {
        /// <summary>
        /// Returns a function that maps a Tin value to an array of argumentsCount elements. Element
        /// i of that array is funcs[i] applied to the value. For example, with argumentsCount 3,
        /// funcs [a, b, c] and input r, each call yields { a(r), b(r), c(r) }. The count picks the
        /// array length, not funcs.Count. Entries past the count are never called, and too few
        /// entries make the delegate throw when it runs rather than here.
        /// </summary>
        public static Func<Tin, object[]> GetFieldsToArrayDelegate<Tin>(int argumentsCount, List<Func<Tin, object>> funcs)
        {
            // Only argumentsCount is examined here and funcs is not touched. A null funcs
            // therefore gets through this method and fails as a NullReferenceException the first
            // time the returned delegate runs.
            switch (argumentsCount)
            {
                case 1:
                    // Even for a single field the result is still a one-element array, so callers
                    // can index it the same way for every count.
                    return delegate (Tin r) { return new object[] { funcs[0](r) }; };
                case 2:
                    // With two functions [f, g] and input r, each call returns { f(r), g(r) }.
                    // Element order follows list order, not the order the functions were added
                    // anywhere else.
                    return delegate (Tin r) { return new object[] { funcs[0](r), funcs[1](r) }; };
                case 3:
                    // Worked trace with three entries that return 7, "x" and null. The call
                    // returns an array of length 3 holding boxed 7, "x" and null, in that order. A
                    // null returned by a function is stored as it is.
                    return delegate (Tin r) { return new object[] { funcs[0](r), funcs[1](r), funcs[2](r) }; };
                case 4:
                    // C# evaluates array initializer elements left to right, so funcs[0] runs
                    // before funcs[1] and so on. If the functions have side effects or depend on
                    // shared state, they see it in list order.
                    return delegate (Tin r) { return new object[] { funcs[0](r), funcs[1](r), funcs[2](r), funcs[3](r) }; };
                case 5:
                    // Extra entries are ignored. With argumentsCount 5 and a list of 7 functions,
                    // funcs[5] and funcs[6] are never called and the array still has length 5.
                    return delegate (Tin r) { return new object[] { funcs[0](r), funcs[1](r), funcs[2](r), funcs[3](r), funcs[4](r) }; };
                case 6:
                    // Too few entries fail only at call time. With argumentsCount 6 and 5
                    // functions, funcs[0] to funcs[4] run first, and then the List indexer throws
                    // ArgumentOutOfRangeException at funcs[5]. Any side effects of the first five
                    // calls have already happened.
                    return delegate (Tin r) { return new object[] { funcs[0](r), funcs[1](r), funcs[2](r), funcs[3](r), funcs[4](r), funcs[5](r) }; };
                case 7:
                    return delegate (Tin r) { return new object[] { funcs[0](r), funcs[1](r), funcs[2](r), funcs[3](r), funcs[4](r), funcs[5](r), funcs[6](r) }; };
                case 8:
                    // The anonymous method captures the funcs parameter, which refers to the
                    // caller's List. Items added, removed or replaced in that list after this
                    // method returns change what later calls of the delegate compute.
                    return delegate (Tin r) { return new object[] { funcs[0](r), funcs[1](r), funcs[2](r), funcs[3](r), funcs[4](r), funcs[5](r), funcs[6](r), funcs[7](r) }; };
                case 9:
                    return delegate (Tin r) { return new object[] { funcs[0](r), funcs[1](r), funcs[2](r), funcs[3](r), funcs[4](r), funcs[5](r), funcs[6](r), funcs[7](r), funcs[8](r) }; };
                case 10:
                    // Each call allocates a new array, so arrays returned from earlier calls are
                    // not overwritten by later ones. A caller may keep or change one array without
                    // affecting another.
                    return delegate (Tin r) { return new object[] { funcs[0](r), funcs[1](r), funcs[2](r), funcs[3](r), funcs[4](r), funcs[5](r), funcs[6](r), funcs[7](r), funcs[8](r), funcs[9](r) }; };
                case 11:
                    return delegate (Tin r) { return new object[] { funcs[0](r), funcs[1](r), funcs[2](r), funcs[3](r), funcs[4](r), funcs[5](r), funcs[6](r), funcs[7](r), funcs[8](r), funcs[9](r), funcs[10](r) }; };
                case 12:
                    return delegate (Tin r) { return new object[] { funcs[0](r), funcs[1](r), funcs[2](r), funcs[3](r), funcs[4](r), funcs[5](r), funcs[6](r), funcs[7](r), funcs[8](r), funcs[9](r), funcs[10](r), funcs[11](r) }; };
                case 13:
                    return delegate (Tin r) { return new object[] { funcs[0](r), funcs[1](r), funcs[2](r), funcs[3](r), funcs[4](r), funcs[5](r), funcs[6](r), funcs[7](r), funcs[8](r), funcs[9](r), funcs[10](r), funcs[11](r), funcs[12](r) }; };
                case 14:
                    // If any function throws, the exception propagates out of the delegate and no
                    // array is returned. Results already computed for earlier indexes are
                    // discarded along with the partly built array.
                    return delegate (Tin r) { return new object[] { funcs[0](r), funcs[1](r), funcs[2](r), funcs[3](r), funcs[4](r), funcs[5](r), funcs[6](r), funcs[7](r), funcs[8](r), funcs[9](r), funcs[10](r), funcs[11](r), funcs[12](r), funcs[13](r) }; };
                case 15:
                    return delegate (Tin r) { return new object[] { funcs[0](r), funcs[1](r), funcs[2](r), funcs[3](r), funcs[4](r), funcs[5](r), funcs[6](r), funcs[7](r), funcs[8](r), funcs[9](r), funcs[10](r), funcs[11](r), funcs[12](r), funcs[13](r), funcs[14](r) }; };
                case 16:
                    return delegate (Tin r) { return new object[] { funcs[0](r), funcs[1](r), funcs[2](r), funcs[3](r), funcs[4](r), funcs[5](r), funcs[6](r), funcs[7](r), funcs[8](r), funcs[9](r), funcs[10](r), funcs[11](r), funcs[12](r), funcs[13](r), funcs[14](r), funcs[15](r) }; };
                case 17:
                    // A null entry in the list throws NullReferenceException when its turn comes,
                    // after all lower-indexed functions have run. This happens only if its index
                    // is below argumentsCount.
                    return delegate (Tin r) { return new object[] { funcs[0](r), funcs[1](r), funcs[2](r), funcs[3](r), funcs[4](r), funcs[5](r), funcs[6](r), funcs[7](r), funcs[8](r), funcs[9](r), funcs[10](r), funcs[11](r), funcs[12](r), funcs[13](r), funcs[14](r), funcs[15](r), funcs[16](r) }; };
                case 18:
                    return delegate (Tin r) { return new object[] { funcs[0](r), funcs[1](r), funcs[2](r), funcs[3](r), funcs[4](r), funcs[5](r), funcs[6](r), funcs[7](r), funcs[8](r), funcs[9](r), funcs[10](r), funcs[11](r), funcs[12](r), funcs[13](r), funcs[14](r), funcs[15](r), funcs[16](r), funcs[17](r) }; };
                case 19:
                    return delegate (Tin r) { return new object[] { funcs[0](r), funcs[1](r), funcs[2](r), funcs[3](r), funcs[4](r), funcs[5](r), funcs[6](r), funcs[7](r), funcs[8](r), funcs[9](r), funcs[10](r), funcs[11](r), funcs[12](r), funcs[13](r), funcs[14](r), funcs[15](r), funcs[16](r), funcs[17](r), funcs[18](r) }; };
                case 20:
                    return delegate (Tin r) { return new object[] { funcs[0](r), funcs[1](r), funcs[2](r), funcs[3](r), funcs[4](r), funcs[5](r), funcs[6](r), funcs[7](r), funcs[8](r), funcs[9](r), funcs[10](r), funcs[11](r), funcs[12](r), funcs[13](r), funcs[14](r), funcs[15](r), funcs[16](r), funcs[17](r), funcs[18](r), funcs[19](r) }; };
                case 21:
                    return delegate (Tin r) { return new object[] { funcs[0](r), funcs[1](r), funcs[2](r), funcs[3](r), funcs[4](r), funcs[5](r), funcs[6](r), funcs[7](r), funcs[8](r), funcs[9](r), funcs[10](r), funcs[11](r), funcs[12](r), funcs[13](r), funcs[14](r), funcs[15](r), funcs[16](r), funcs[17](r), funcs[18](r), funcs[19](r), funcs[20](r) }; };
                case 22:
                    // The functions already return object, so any boxing of value-typed fields
                    // happens inside them. The delegate only copies those references into the
                    // array and does no conversion.
                    return delegate (Tin r) { return new object[] { funcs[0](r), funcs[1](r), funcs[2](r), funcs[3](r), funcs[4](r), funcs[5](r), funcs[6](r), funcs[7](r), funcs[8](r), funcs[9](r), funcs[10](r), funcs[11](r), funcs[12](r), funcs[13](r), funcs[14](r), funcs[15](r), funcs[16](r), funcs[17](r), funcs[18](r), funcs[19](r), funcs[20](r), funcs[21](r) }; };
                case 23:
                    return delegate (Tin r) { return new object[] { funcs[0](r), funcs[1](r), funcs[2](r), funcs[3](r), funcs[4](r), funcs[5](r), funcs[6](r), funcs[7](r), funcs[8](r), funcs[9](r), funcs[10](r), funcs[11](r), funcs[12](r), funcs[13](r), funcs[14](r), funcs[15](r), funcs[16](r), funcs[17](r), funcs[18](r), funcs[19](r), funcs[20](r), funcs[21](r), funcs[22](r) }; };
                case 24:
                    return delegate (Tin r) { return new object[] { funcs[0](r), funcs[1](r), funcs[2](r), funcs[3](r), funcs[4](r), funcs[5](r), funcs[6](r), funcs[7](r), funcs[8](r), funcs[9](r), funcs[10](r), funcs[11](r), funcs[12](r), funcs[13](r), funcs[14](r), funcs[15](r), funcs[16](r), funcs[17](r), funcs[18](r), funcs[19](r), funcs[20](r), funcs[21](r), funcs[22](r), funcs[23](r) }; };
                case 25:
                    return delegate (Tin r) { return new object[] { funcs[0](r), funcs[1](r), funcs[2](r), funcs[3](r), funcs[4](r), funcs[5](r), funcs[6](r), funcs[7](r), funcs[8](r), funcs[9](r), funcs[10](r), funcs[11](r), funcs[12](r), funcs[13](r), funcs[14](r), funcs[15](r), funcs[16](r), funcs[17](r), funcs[18](r), funcs[19](r), funcs[20](r), funcs[21](r), funcs[22](r), funcs[23](r), funcs[24](r) }; };
                case 26:
                    return delegate (Tin r) { return new object[] { funcs[0](r), funcs[1](r), funcs[2](r), funcs[3](r), funcs[4](r), funcs[5](r), funcs[6](r), funcs[7](r), funcs[8](r), funcs[9](r), funcs[10](r), funcs[11](r), funcs[12](r), funcs[13](r), funcs[14](r), funcs[15](r), funcs[16](r), funcs[17](r), funcs[18](r), funcs[19](r), funcs[20](r), funcs[21](r), funcs[22](r), funcs[23](r), funcs[24](r), funcs[25](r) }; };
                case 27:
                    // The input r is passed unchanged to every function, including a null
                    // reference when Tin is a reference type. Whether null is accepted depends
                    // entirely on the functions in the list.
                    return delegate (Tin r) { return new object[] { funcs[0](r), funcs[1](r), funcs[2](r), funcs[3](r), funcs[4](r), funcs[5](r), funcs[6](r), funcs[7](r), funcs[8](r), funcs[9](r), funcs[10](r), funcs[11](r), funcs[12](r), funcs[13](r), funcs[14](r), funcs[15](r), funcs[16](r), funcs[17](r), funcs[18](r), funcs[19](r), funcs[20](r), funcs[21](r), funcs[22](r), funcs[23](r), funcs[24](r), funcs[25](r), funcs[26](r) }; };
                case 28:
                    return delegate (Tin r) { return new object[] { funcs[0](r), funcs[1](r), funcs[2](r), funcs[3](r), funcs[4](r), funcs[5](r), funcs[6](r), funcs[7](r), funcs[8](r), funcs[9](r), funcs[10](r), funcs[11](r), funcs[12](r), funcs[13](r), funcs[14](r), funcs[15](r), funcs[16](r), funcs[17](r), funcs[18](r), funcs[19](r), funcs[20](r), funcs[21](r), funcs[22](r), funcs[23](r), funcs[24](r), funcs[25](r), funcs[26](r), funcs[27](r) }; };
                case 29:
                    return delegate (Tin r) { return new object[] { funcs[0](r), funcs[1](r), funcs[2](r), funcs[3](r), funcs[4](r), funcs[5](r), funcs[6](r), funcs[7](r), funcs[8](r), funcs[9](r), funcs[10](r), funcs[11](r), funcs[12](r), funcs[13](r), funcs[14](r), funcs[15](r), funcs[16](r), funcs[17](r), funcs[18](r), funcs[19](r), funcs[20](r), funcs[21](r), funcs[22](r), funcs[23](r), funcs[24](r), funcs[25](r), funcs[26](r), funcs[27](r), funcs[28](r) }; };
                case 30:
                    return delegate (Tin r) { return new object[] { funcs[0](r), funcs[1](r), funcs[2](r), funcs[3](r), funcs[4](r), funcs[5](r), funcs[6](r), funcs[7](r), funcs[8](r), funcs[9](r), funcs[10](r), funcs[11](r), funcs[12](r), funcs[13](r), funcs[14](r), funcs[15](r), funcs[16](r), funcs[17](r), funcs[18](r), funcs[19](r), funcs[20](r), funcs[21](r), funcs[22](r), funcs[23](r), funcs[24](r), funcs[25](r), funcs[26](r), funcs[27](r), funcs[28](r), funcs[29](r) }; };
                case 31:
                    return delegate (Tin r) { return new object[] { funcs[0](r), funcs[1](r), funcs[2](r), funcs[3](r), funcs[4](r), funcs[5](r), funcs[6](r), funcs[7](r), funcs[8](r), funcs[9](r), funcs[10](r), funcs[11](r), funcs[12](r), funcs[13](r), funcs[14](r), funcs[15](r), funcs[16](r), funcs[17](r), funcs[18](r), funcs[19](r), funcs[20](r), funcs[21](r), funcs[22](r), funcs[23](r), funcs[24](r), funcs[25](r), funcs[26](r), funcs[27](r), funcs[28](r), funcs[29](r), funcs[30](r) }; };
                case 32:
                    // The mapping from position is fixed: result index i always comes from list
                    // index i for every i below the count. Reordering the list reorders the output
                    // array.
                    return delegate (Tin r) { return new object[] { funcs[0](r), funcs[1](r), funcs[2](r), funcs[3](r), funcs[4](r), funcs[5](r), funcs[6](r), funcs[7](r), funcs[8](r), funcs[9](r), funcs[10](r), funcs[11](r), funcs[12](r), funcs[13](r), funcs[14](r), funcs[15](r), funcs[16](r), funcs[17](r), funcs[18](r), funcs[19](r), funcs[20](r), funcs[21](r), funcs[22](r), funcs[23](r), funcs[24](r), funcs[25](r), funcs[26](r), funcs[27](r), funcs[28](r), funcs[29](r), funcs[30](r), funcs[31](r) }; };
                case 33:
                    return delegate (Tin r) { return new object[] { funcs[0](r), funcs[1](r), funcs[2](r), funcs[3](r), funcs[4](r), funcs[5](r), funcs[6](r), funcs[7](r), funcs[8](r), funcs[9](r), funcs[10](r), funcs[11](r), funcs[12](r), funcs[13](r), funcs[14](r), funcs[15](r), funcs[16](r), funcs[17](r), funcs[18](r), funcs[19](r), funcs[20](r), funcs[21](r), funcs[22](r), funcs[23](r), funcs[24](r), funcs[25](r), funcs[26](r), funcs[27](r), funcs[28](r), funcs[29](r), funcs[30](r), funcs[31](r), funcs[32](r) }; };
                case 34:
                    return delegate (Tin r) { return new object[] { funcs[0](r), funcs[1](r), funcs[2](r), funcs[3](r), funcs[4](r), funcs[5](r), funcs[6](r), funcs[7](r), funcs[8](r), funcs[9](r), funcs[10](r), funcs[11](r), funcs[12](r), funcs[13](r), funcs[14](r), funcs[15](r), funcs[16](r), funcs[17](r), funcs[18](r), funcs[19](r), funcs[20](r), funcs[21](r), funcs[22](r), funcs[23](r), funcs[24](r), funcs[25](r), funcs[26](r), funcs[27](r), funcs[28](r), funcs[29](r), funcs[30](r), funcs[31](r), funcs[32](r), funcs[33](r) }; };
                case 35:
                    return delegate (Tin r) { return new object[] { funcs[0](r), funcs[1](r), funcs[2](r), funcs[3](r), funcs[4](r), funcs[5](r), funcs[6](r), funcs[7](r), funcs[8](r), funcs[9](r), funcs[10](r), funcs[11](r), funcs[12](r), funcs[13](r), funcs[14](r), funcs[15](r), funcs[16](r), funcs[17](r), funcs[18](r), funcs[19](r), funcs[20](r), funcs[21](r), funcs[22](r), funcs[23](r), funcs[24](r), funcs[25](r), funcs[26](r), funcs[27](r), funcs[28](r), funcs[29](r), funcs[30](r), funcs[31](r), funcs[32](r), funcs[33](r), funcs[34](r) }; };
                case 36:
                    return delegate (Tin r) { return new object[] { funcs[0](r), funcs[1](r), funcs[2](r), funcs[3](r), funcs[4](r), funcs[5](r), funcs[6](r), funcs[7](r), funcs[8](r), funcs[9](r), funcs[10](r), funcs[11](r), funcs[12](r), funcs[13](r), funcs[14](r), funcs[15](r), funcs[16](r), funcs[17](r), funcs[18](r), funcs[19](r), funcs[20](r), funcs[21](r), funcs[22](r), funcs[23](r), funcs[24](r), funcs[25](r), funcs[26](r), funcs[27](r), funcs[28](r), funcs[29](r), funcs[30](r), funcs[31](r), funcs[32](r), funcs[33](r), funcs[34](r), funcs[35](r) }; };
                case 37:
                    // The same function object may appear at several positions. Each occurrence is
                    // called separately, so with argumentsCount 37, a function stored at indexes 0
                    // and 36 runs twice per call.
                    return delegate (Tin r) { return new object[] { funcs[0](r), funcs[1](r), funcs[2](r), funcs[3](r), funcs[4](r), funcs[5](r), funcs[6](r), funcs[7](r), funcs[8](r), funcs[9](r), funcs[10](r), funcs[11](r), funcs[12](r), funcs[13](r), funcs[14](r), funcs[15](r), funcs[16](r), funcs[17](r), funcs[18](r), funcs[19](r), funcs[20](r), funcs[21](r), funcs[22](r), funcs[23](r), funcs[24](r), funcs[25](r), funcs[26](r), funcs[27](r), funcs[28](r), funcs[29](r), funcs[30](r), funcs[31](r), funcs[32](r), funcs[33](r), funcs[34](r), funcs[35](r), funcs[36](r) }; };
                case 38:
                    return delegate (Tin r) { return new object[] { funcs[0](r), funcs[1](r), funcs[2](r), funcs[3](r), funcs[4](r), funcs[5](r), funcs[6](r), funcs[7](r), funcs[8](r), funcs[9](r), funcs[10](r), funcs[11](r), funcs[12](r), funcs[13](r), funcs[14](r), funcs[15](r), funcs[16](r), funcs[17](r), funcs[18](r), funcs[19](r), funcs[20](r), funcs[21](r), funcs[22](r), funcs[23](r), funcs[24](r), funcs[25](r), funcs[26](r), funcs[27](r), funcs[28](r), funcs[29](r), funcs[30](r), funcs[31](r), funcs[32](r), funcs[33](r), funcs[34](r), funcs[35](r), funcs[36](r), funcs[37](r) }; };
                case 39:
                    return delegate (Tin r) { return new object[] { funcs[0](r), funcs[1](r), funcs[2](r), funcs[3](r), funcs[4](r), funcs[5](r), funcs[6](r), funcs[7](r), funcs[8](r), funcs[9](r), funcs[10](r), funcs[11](r), funcs[12](r), funcs[13](r), funcs[14](r), funcs[15](r), funcs[16](r), funcs[17](r), funcs[18](r), funcs[19](r), funcs[20](r), funcs[21](r), funcs[22](r), funcs[23](r), funcs[24](r), funcs[25](r), funcs[26](r), funcs[27](r), funcs[28](r), funcs[29](r), funcs[30](r), funcs[31](r), funcs[32](r), funcs[33](r), funcs[34](r), funcs[35](r), funcs[36](r), funcs[37](r), funcs[38](r) }; };
                case 40:
                    // Every case follows the same pattern. The literal length of the initializer
                    // equals the case label, and the highest index used is one less than the
                    // label. Here that is 40 elements, with funcs[39] last.
                    return delegate (Tin r) { return new object[] { funcs[0](r), funcs[1](r), funcs[2](r), funcs[3](r), funcs[4](r), funcs[5](r), funcs[6](r), funcs[7](r), funcs[8](r), funcs[9](r), funcs[10](r), funcs[11](r), funcs[12](r), funcs[13](r), funcs[14](r), funcs[15](r), funcs[16](r), funcs[17](r), funcs[18](r), funcs[19](r), funcs[20](r), funcs[21](r), funcs[22](r), funcs[23](r), funcs[24](r), funcs[25](r), funcs[26](r), funcs[27](r), funcs[28](r), funcs[29](r), funcs[30](r), funcs[31](r), funcs[32](r), funcs[33](r), funcs[34](r), funcs[35](r), funcs[36](r), funcs[37](r), funcs[38](r), funcs[39](r) }; };
                case 41:
                    return delegate (Tin r) { return new object[] { funcs[0](r), funcs[1](r), funcs[2](r), funcs[3](r), funcs[4](r), funcs[5](r), funcs[6](r), funcs[7](r), funcs[8](r), funcs[9](r), funcs[10](r), funcs[11](r), funcs[12](r), funcs[13](r), funcs[14](r), funcs[15](r), funcs[16](r), funcs[17](r), funcs[18](r), funcs[19](r), funcs[20](r), funcs[21](r), funcs[22](r), funcs[23](r), funcs[24](r), funcs[25](r), funcs[26](r), funcs[27](r), funcs[28](r), funcs[29](r), funcs[30](r), funcs[31](r), funcs[32](r), funcs[33](r), funcs[34](r), funcs[35](r), funcs[36](r), funcs[37](r), funcs[38](r), funcs[39](r), funcs[40](r) }; };
                case 42:
                    return delegate (Tin r) { return new object[] { funcs[0](r), funcs[1](r), funcs[2](r), funcs[3](r), funcs[4](r), funcs[5](r), funcs[6](r), funcs[7](r), funcs[8](r), funcs[9](r), funcs[10](r), funcs[11](r), funcs[12](r), funcs[13](r), funcs[14](r), funcs[15](r), funcs[16](r), funcs[17](r), funcs[18](r), funcs[19](r), funcs[20](r), funcs[21](r), funcs[22](r), funcs[23](r), funcs[24](r), funcs[25](r), funcs[26](r), funcs[27](r), funcs[28](r), funcs[29](r), funcs[30](r), funcs[31](r), funcs[32](r), funcs[33](r), funcs[34](r), funcs[35](r), funcs[36](r), funcs[37](r), funcs[38](r), funcs[39](r), funcs[40](r), funcs[41](r) }; };
                case 43:
                    return delegate (Tin r) { return new object[] { funcs[0](r), funcs[1](r), funcs[2](r), funcs[3](r), funcs[4](r), funcs[5](r), funcs[6](r), funcs[7](r), funcs[8](r), funcs[9](r), funcs[10](r), funcs[11](r), funcs[12](r), funcs[13](r), funcs[14](r), funcs[15](r), funcs[16](r), funcs[17](r), funcs[18](r), funcs[19](r), funcs[20](r), funcs[21](r), funcs[22](r), funcs[23](r), funcs[24](r), funcs[25](r), funcs[26](r), funcs[27](r), funcs[28](r), funcs[29](r), funcs[30](r), funcs[31](r), funcs[32](r), funcs[33](r), funcs[34](r), funcs[35](r), funcs[36](r), funcs[37](r), funcs[38](r), funcs[39](r), funcs[40](r), funcs[41](r), funcs[42](r) }; };
                case 44:
                    // The delegate never reads funcs.Count. Only the indexer's bounds check at
                    // each position guards against a short list, and that check happens in
                    // sequence as the elements are built.
                    return delegate (Tin r) { return new object[] { funcs[0](r), funcs[1](r), funcs[2](r), funcs[3](r), funcs[4](r), funcs[5](r), funcs[6](r), funcs[7](r), funcs[8](r), funcs[9](r), funcs[10](r), funcs[11](r), funcs[12](r), funcs[13](r), funcs[14](r), funcs[15](r), funcs[16](r), funcs[17](r), funcs[18](r), funcs[19](r), funcs[20](r), funcs[21](r), funcs[22](r), funcs[23](r), funcs[24](r), funcs[25](r), funcs[26](r), funcs[27](r), funcs[28](r), funcs[29](r), funcs[30](r), funcs[31](r), funcs[32](r), funcs[33](r), funcs[34](r), funcs[35](r), funcs[36](r), funcs[37](r), funcs[38](r), funcs[39](r), funcs[40](r), funcs[41](r), funcs[42](r), funcs[43](r) }; };
                case 45:
                    // 45 is the largest count handled. A list of 45 functions yields arrays of
                    // length 45 whose last element comes from funcs[44].
                    return delegate (Tin r) { return new object[] { funcs[0](r), funcs[1](r), funcs[2](r), funcs[3](r), funcs[4](r), funcs[5](r), funcs[6](r), funcs[7](r), funcs[8](r), funcs[9](r), funcs[10](r), funcs[11](r), funcs[12](r), funcs[13](r), funcs[14](r), funcs[15](r), funcs[16](r), funcs[17](r), funcs[18](r), funcs[19](r), funcs[20](r), funcs[21](r), funcs[22](r), funcs[23](r), funcs[24](r), funcs[25](r), funcs[26](r), funcs[27](r), funcs[28](r), funcs[29](r), funcs[30](r), funcs[31](r), funcs[32](r), funcs[33](r), funcs[34](r), funcs[35](r), funcs[36](r), funcs[37](r), funcs[38](r), funcs[39](r), funcs[40](r), funcs[41](r), funcs[42](r), funcs[43](r), funcs[44](r) }; };
                default:
                    // Reached for 0, for any negative count and for any count of 46 or more. The
                    // NotSupportedException is thrown when the delegate is requested, before any
                    // function runs, and its message does not include the rejected count.
                    throw new NotSupportedException("Not supported to copy out data of this type parameters.");
            }
        }
    }
}
