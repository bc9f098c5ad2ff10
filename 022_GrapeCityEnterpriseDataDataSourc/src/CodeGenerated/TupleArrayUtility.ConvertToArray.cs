/*
 * Turns one input value into an object array in two ways. The generic overloads return a delegate
 * held as Function on TupleArrayConvertUtility for the same type arguments. The list overload
 * builds its own delegate from per-slot getter functions. ConvertToArray picks a builder by the
 * list's count, and the builder returns a closure that, given an input r, calls each getter on r
 * and stores its result at the matching index. Counts 1 to 13 write the array out inline, counts
 * 478 and 479 loop through Temp_fill_array, and any other count throws.
 */
using System;
using System.Collections.Generic;

namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    public static class TupleArrayUtility
    {
        /// <summary>
        /// These overloads, taking 2 to 13 type arguments after Tin, only forward to the static
        /// Function field closed over the same arguments; no delegate is built here.
        /// </summary>
        public static Func<Tin, object []> ConvertToArray<Tin, T1, T2>() =>
            TupleArrayConvertUtility<Tin, T1, T2>.Function;
        public static Func<Tin, object []> ConvertToArray<Tin, T1, T2, T3>() =>
            TupleArrayConvertUtility<Tin, T1, T2, T3>.Function;
        public static Func<Tin, object []> ConvertToArray<Tin, T1, T2, T3, T4>() =>
            TupleArrayConvertUtility<Tin, T1, T2, T3, T4>.Function;
        public static Func<Tin, object []> ConvertToArray<Tin, T1, T2, T3, T4, T5>() =>
            TupleArrayConvertUtility<Tin, T1, T2, T3, T4, T5>.Function;
        public static Func<Tin, object []> ConvertToArray<Tin, T1, T2, T3, T4, T5, T6>() =>
            TupleArrayConvertUtility<Tin, T1, T2, T3, T4, T5, T6>.Function;
        public static Func<Tin, object []> ConvertToArray<Tin, T1, T2, T3, T4, T5, T6, T7>() =>
            TupleArrayConvertUtility<Tin, T1, T2, T3, T4, T5, T6, T7>.Function;
        public static Func<Tin, object []> ConvertToArray<Tin, T1, T2, T3, T4, T5, T6, T7, T8>() =>
            TupleArrayConvertUtility<Tin, T1, T2, T3, T4, T5, T6, T7, T8>.Function;
        public static Func<Tin, object []> ConvertToArray<Tin, T1, T2, T3, T4, T5, T6, T7, T8, T9>() =>
            TupleArrayConvertUtility<Tin, T1, T2, T3, T4, T5, T6, T7, T8, T9>.Function;
        public static Func<Tin, object []> ConvertToArray<Tin, T1, T2, T3, T4, T5, T6, T7, T8, T9, T10>() =>
            TupleArrayConvertUtility<Tin, T1, T2, T3, T4, T5, T6, T7, T8, T9, T10>.Function;
        public static Func<Tin, object []> ConvertToArray<Tin, T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11>() =>
            TupleArrayConvertUtility<Tin, T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11>.Function;
        public static Func<Tin, object []> ConvertToArray<Tin, T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12>() =>
            TupleArrayConvertUtility<Tin, T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12>.Function;
        public static Func<Tin, object []> ConvertToArray<Tin, T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13>() =>
            TupleArrayConvertUtility<Tin, T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13>.Function;

        /// <summary>
        /// The returned closure keeps a reference to f itself, not a copy, so changes made to the
        /// list afterwards are seen whenever the delegate runs.
        /// </summary>
        public static Func<Tin, object []> ConvertToArray<Tin>(List<Func<Tin, object>> f)
        {
            // A null list fails on this Count read, before any builder is chosen.
            switch (f.Count)
            {
                case 1: return Temp_get_new_array_func_s1(f);
                case 2: return Temp_get_new_array_func_s2(f);
                case 3: return Temp_get_new_array_func_s3(f);
                case 4: return Temp_get_new_array_func_s4(f);
                case 5: return Temp_get_new_array_func_s5(f);
                case 6: return Temp_get_new_array_func_s6(f);
                case 7: return Temp_get_new_array_func_s7(f);
                case 8: return Temp_get_new_array_func_s8(f);
                case 9: return Temp_get_new_array_func_s9(f);
                case 10: return Temp_get_new_array_func_s10(f);
                case 11: return Temp_get_new_array_func_s11(f);
                case 12: return Temp_get_new_array_func_s12(f);
                case 13: return Temp_get_new_array_func_s13(f);
                // Only these two counts above 13 are accepted; a list of 14 to 477 getters, or 480
                // or more, falls to the default.
                case 478: return Temp_get_new_array_func_s478(f);
                case 479: return Temp_get_new_array_func_s479(f);
                // Zero and every other count without a case end here, so callers must size the
                // list to one of the listed counts.
                default: throw new Exception("Invalid used of internal apis");
            }
        }
        //-----------------------------------------
        private static Func<Tin, object[]> Temp_get_new_array_func_s1<Tin>(List<Func<Tin, object>> f)
            {
                // f[0] is looked up each time the delegate is called, not when the builder runs.
                return (r) => new object[] { f[0](r) };
            }
        private static Func<Tin, object[]> Temp_get_new_array_func_s2<Tin>(List<Func<Tin, object>> f)
            {
                // For f = [x => 1, x => "a"], calling the delegate on any r returns {1, "a"};
                // array initializers evaluate left to right, so f[1] runs after f[0] has returned.
                return (r) => new object[] { f[0](r),f[1](r) };
            }
        private static Func<Tin, object[]> Temp_get_new_array_func_s3<Tin>(List<Func<Tin, object>> f)
            {
                return (r) => new object[] { f[0](r),f[1](r),f[2](r) };
            }
        private static Func<Tin, object[]> Temp_get_new_array_func_s4<Tin>(List<Func<Tin, object>> f)
            {
                return (r) => new object[] { f[0](r),f[1](r),f[2](r),f[3](r) };
            }
        private static Func<Tin, object[]> Temp_get_new_array_func_s5<Tin>(List<Func<Tin, object>> f)
            {
                return (r) => new object[] { f[0](r),f[1](r),f[2](r),f[3](r),f[4](r) };
            }
        private static Func<Tin, object[]> Temp_get_new_array_func_s6<Tin>(List<Func<Tin, object>> f)
            {
                return (r) => new object[] { f[0](r),f[1](r),f[2](r),f[3](r),f[4](r),f[5](r) };
            }
        private static Func<Tin, object[]> Temp_get_new_array_func_s7<Tin>(List<Func<Tin, object>> f)
            {
                return (r) => new object[] { f[0](r),f[1](r),f[2](r),f[3](r),f[4](r),f[5](r),f[6](r) };
            }
        private static Func<Tin, object[]> Temp_get_new_array_func_s8<Tin>(List<Func<Tin, object>> f)
            {
                return (r) => new object[] { f[0](r),f[1](r),f[2](r),f[3](r),f[4](r),f[5](r),f[6](r),f[7](r) };
            }
        private static Func<Tin, object[]> Temp_get_new_array_func_s9<Tin>(List<Func<Tin, object>> f)
            {
                return (r) => new object[] { f[0](r),f[1](r),f[2](r),f[3](r),f[4](r),f[5](r),f[6](r),f[7](r),f[8](r) };
            }
        private static Func<Tin, object[]> Temp_get_new_array_func_s10<Tin>(List<Func<Tin, object>> f)
            {
                return (r) => new object[] { f[0](r),f[1](r),f[2](r),f[3](r),f[4](r),f[5](r),f[6](r),f[7](r),f[8](r),f[9](r) };
            }
        private static Func<Tin, object[]> Temp_get_new_array_func_s11<Tin>(List<Func<Tin, object>> f)
            {
                return (r) => new object[] { f[0](r),f[1](r),f[2](r),f[3](r),f[4](r),f[5](r),f[6](r),f[7](r),f[8](r),f[9](r),f[10](r) };
            }
        private static Func<Tin, object[]> Temp_get_new_array_func_s12<Tin>(List<Func<Tin, object>> f)
            {
                return (r) => new object[] { f[0](r),f[1](r),f[2](r),f[3](r),f[4](r),f[5](r),f[6](r),f[7](r),f[8](r),f[9](r),f[10](r),f[11](r) };
            }
        private static Func<Tin, object[]> Temp_get_new_array_func_s13<Tin>(List<Func<Tin, object>> f)
            {
                return (r) => new object[] { f[0](r),f[1](r),f[2](r),f[3](r),f[4](r),f[5](r),f[6](r),f[7](r),f[8](r),f[9](r),f[10](r),f[11](r),f[12](r) };
            }
        private static Func<Tin, object[]> Temp_get_new_array_func_s478<Tin>(List<Func<Tin, object>> f)
            {
                // The count is fixed at 478 instead of being read from f.Count, so the list must
                // still hold at least 478 getters each time the delegate is invoked.
                return (r) => Temp_fill_array(f, r, 478);
            }
        private static Func<Tin, object[]> Temp_get_new_array_func_s479<Tin>(List<Func<Tin, object>> f)
            {
                return (r) => Temp_fill_array(f, r, 479);
            }
        /// <summary>
        /// Builds a fresh array of exactly count slots on every call and fills slot i from f[i](r),
        /// with i ascending; getters past index count - 1 are never called.
        /// </summary>
        private static object[] Temp_fill_array<Tin>(List<Func<Tin, object>> f, Tin r, int count)
            {
                var result = new object[count];
                for (int i = 0; i < count; i++)
                    result[i] = f[i](r);
                // Each call returns its own new array, so callers can keep or change it without
                // affecting later results.
                return result;
            }
    }
}
