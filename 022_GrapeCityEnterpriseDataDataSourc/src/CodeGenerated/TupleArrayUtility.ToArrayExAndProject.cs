/*
 * Turns groups of object values into object arrays in two ways. The ToArrayEx overloads copy the
 * items of a Tuple or ValueTuple of one to eight object elements into a new array, in item order.
 * Project takes a list of per-column functions and builds one function that turns an input value
 * into an array holding each function's result, in list order. Project handles list sizes one to
 * twenty-four and two hundred twenty to two hundred twenty-four, and returns null for any other
 * size.
 */
using Microsoft.CSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;

namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    /// <summary>
    /// Holds no state, and each call allocates a fresh array, so a caller can replace entries in a
    /// result without changing the source tuple or list.
    /// </summary>
    public static class TupleArrayUtility
    {
        #region to array
        /// <summary>
        /// The compiler picks an overload by the argument's static type and item count. For
        /// example, a ValueTuple (a, b) goes to the two-item form and gives new object[] { a, b }.
        /// Passing a null Tuple throws NullReferenceException when Item1 is read.
        /// </summary>
        public static object[] ToArrayEx(Tuple<object> t) => new object[] { t.Item1 };
        public static object[] ToArrayEx(ValueTuple<object> t) => new object[] { t.Item1 };
        public static object[] ToArrayEx(Tuple<object, object> t) => new object[] { t.Item1, t.Item2 };
        public static object[] ToArrayEx((object, object) t) => new object[] { t.Item1, t.Item2 };
        public static object[] ToArrayEx(Tuple<object, object, object> t) => new object[] { t.Item1, t.Item2, t.Item3 };
        public static object[] ToArrayEx((object, object, object) t) => new object[] { t.Item1, t.Item2, t.Item3 };
        public static object[] ToArrayEx(Tuple<object, object, object, object> t) => new object[] { t.Item1, t.Item2, t.Item3, t.Item4 };
        public static object[] ToArrayEx((object, object, object, object) t) => new object[] { t.Item1, t.Item2, t.Item3, t.Item4 };
        public static object[] ToArrayEx(Tuple<object, object, object, object, object> t) => new object[] { t.Item1, t.Item2, t.Item3, t.Item4, t.Item5 };
        public static object[] ToArrayEx((object, object, object, object, object) t) => new object[] { t.Item1, t.Item2, t.Item3, t.Item4, t.Item5 };
        public static object[] ToArrayEx(Tuple<object, object, object, object, object, object> t) => new object[] { t.Item1, t.Item2, t.Item3, t.Item4, t.Item5, t.Item6 };
        public static object[] ToArrayEx((object, object, object, object, object, object) t) => new object[] { t.Item1, t.Item2, t.Item3, t.Item4, t.Item5, t.Item6 };
        public static object[] ToArrayEx(Tuple<object, object, object, object, object, object, object> t) => new object[] { t.Item1, t.Item2, t.Item3, t.Item4, t.Item5, t.Item6, t.Item7 };
        public static object[] ToArrayEx((object, object, object, object, object, object, object) t) => new object[] { t.Item1, t.Item2, t.Item3, t.Item4, t.Item5, t.Item6, t.Item7 };
        /// <summary>
        /// This Tuple type has eight type arguments, so its eighth element is Rest. Rest is placed
        /// in slot eight as the single object it is, and its contents are not unpacked.
        /// </summary>
        public static object[] ToArrayEx(Tuple<object, object, object, object, object, object, object, object> t) => new object[] { t.Item1, t.Item2, t.Item3, t.Item4, t.Item5, t.Item6, t.Item7, t.Rest };
        /// <summary>
        /// An eight-element value tuple stores its eighth item in a nested rest tuple, and Item8
        /// reads it from there. The array therefore holds eight plain items.
        /// </summary>
        public static object[] ToArrayEx((object, object, object, object, object, object, object, object) t) => new object[] { t.Item1, t.Item2, t.Item3, t.Item4, t.Item5, t.Item6, t.Item7, t.Item8 };
        #endregion

        #region project to array
        /// <summary>
        /// Makes the choice by count once and returns a delegate, so each later call on an input is
        /// just the fixed sequence of calls. For example, with f holding g0, g1 and g2, the result
        /// maps r to { g0(r), g1(r), g2(r) }. A null f throws at f.Count.
        /// </summary>
        public static Func<Tin, object[]> Project<Tin>(List<Func<Tin, object>> f)
        {
            // The lambdas capture f itself, so the list is read again each time the delegate runs.
            // If items are removed after this call, the indexed cases throw
            // ArgumentOutOfRangeException and the Take cases return fewer values.
            switch (f.Count)
            {
                // Indexes are fixed at the count seen here. Items appended to f later are ignored
                // by these cases.
                case 1: return r => new object[] { f[0](r) };
                case 2: return r => new object[] { f[0](r), f[1](r) };
                case 3: return r => new object[] { f[0](r), f[1](r), f[2](r) };
                case 4: return r => new object[] { f[0](r), f[1](r), f[2](r), f[3](r) };
                case 5: return r => new object[] { f[0](r), f[1](r), f[2](r), f[3](r), f[4](r) };
                case 6: return r => new object[] { f[0](r), f[1](r), f[2](r), f[3](r), f[4](r), f[5](r) };
                case 7: return r => new object[] { f[0](r), f[1](r), f[2](r), f[3](r), f[4](r), f[5](r), f[6](r) };
                case 8: return r => new object[] { f[0](r), f[1](r), f[2](r), f[3](r), f[4](r), f[5](r), f[6](r), f[7](r) };
                case 9: return r => new object[] { f[0](r), f[1](r), f[2](r), f[3](r), f[4](r), f[5](r), f[6](r), f[7](r), f[8](r) };
                case 10: return r => new object[] { f[0](r), f[1](r), f[2](r), f[3](r), f[4](r), f[5](r), f[6](r), f[7](r), f[8](r), f[9](r) };
                case 11: return r => new object[] { f[0](r), f[1](r), f[2](r), f[3](r), f[4](r), f[5](r), f[6](r), f[7](r), f[8](r), f[9](r), f[10](r) };
                case 12: return r => new object[] { f[0](r), f[1](r), f[2](r), f[3](r), f[4](r), f[5](r), f[6](r), f[7](r), f[8](r), f[9](r), f[10](r), f[11](r) };
                case 13: return r => new object[] { f[0](r), f[1](r), f[2](r), f[3](r), f[4](r), f[5](r), f[6](r), f[7](r), f[8](r), f[9](r), f[10](r), f[11](r), f[12](r) };
                case 14: return r => new object[] { f[0](r), f[1](r), f[2](r), f[3](r), f[4](r), f[5](r), f[6](r), f[7](r), f[8](r), f[9](r), f[10](r), f[11](r), f[12](r), f[13](r) };
                case 15: return r => new object[] { f[0](r), f[1](r), f[2](r), f[3](r), f[4](r), f[5](r), f[6](r), f[7](r), f[8](r), f[9](r), f[10](r), f[11](r), f[12](r), f[13](r), f[14](r) };
                case 16: return r => new object[] { f[0](r), f[1](r), f[2](r), f[3](r), f[4](r), f[5](r), f[6](r), f[7](r), f[8](r), f[9](r), f[10](r), f[11](r), f[12](r), f[13](r), f[14](r), f[15](r) };
                case 17: return r => new object[] { f[0](r), f[1](r), f[2](r), f[3](r), f[4](r), f[5](r), f[6](r), f[7](r), f[8](r), f[9](r), f[10](r), f[11](r), f[12](r), f[13](r), f[14](r), f[15](r), f[16](r) };
                case 18: return r => new object[] { f[0](r), f[1](r), f[2](r), f[3](r), f[4](r), f[5](r), f[6](r), f[7](r), f[8](r), f[9](r), f[10](r), f[11](r), f[12](r), f[13](r), f[14](r), f[15](r), f[16](r), f[17](r) };
                case 19: return r => new object[] { f[0](r), f[1](r), f[2](r), f[3](r), f[4](r), f[5](r), f[6](r), f[7](r), f[8](r), f[9](r), f[10](r), f[11](r), f[12](r), f[13](r), f[14](r), f[15](r), f[16](r), f[17](r), f[18](r) };
                case 20: return r => new object[] { f[0](r), f[1](r), f[2](r), f[3](r), f[4](r), f[5](r), f[6](r), f[7](r), f[8](r), f[9](r), f[10](r), f[11](r), f[12](r), f[13](r), f[14](r), f[15](r), f[16](r), f[17](r), f[18](r), f[19](r) };
                case 21: return r => new object[] { f[0](r), f[1](r), f[2](r), f[3](r), f[4](r), f[5](r), f[6](r), f[7](r), f[8](r), f[9](r), f[10](r), f[11](r), f[12](r), f[13](r), f[14](r), f[15](r), f[16](r), f[17](r), f[18](r), f[19](r), f[20](r) };
                case 22: return r => new object[] { f[0](r), f[1](r), f[2](r), f[3](r), f[4](r), f[5](r), f[6](r), f[7](r), f[8](r), f[9](r), f[10](r), f[11](r), f[12](r), f[13](r), f[14](r), f[15](r), f[16](r), f[17](r), f[18](r), f[19](r), f[20](r), f[21](r) };
                case 23: return r => new object[] { f[0](r), f[1](r), f[2](r), f[3](r), f[4](r), f[5](r), f[6](r), f[7](r), f[8](r), f[9](r), f[10](r), f[11](r), f[12](r), f[13](r), f[14](r), f[15](r), f[16](r), f[17](r), f[18](r), f[19](r), f[20](r), f[21](r), f[22](r) };
                case 24: return r => new object[] { f[0](r), f[1](r), f[2](r), f[3](r), f[4](r), f[5](r), f[6](r), f[7](r), f[8](r), f[9](r), f[10](r), f[11](r), f[12](r), f[13](r), f[14](r), f[15](r), f[16](r), f[17](r), f[18](r), f[19](r), f[20](r), f[21](r), f[22](r), f[23](r) };
                // These sizes use LINQ instead of unrolled calls. Take with the same number as the
                // count returns every item, so the array has one entry per function, in list
                // order. It never grows past that number, even if f does.
                case 220: return r => f.Take(220).Select(x => x(r)).ToArray();
                case 221: return r => f.Take(221).Select(x => x(r)).ToArray();
                case 222: return r => f.Take(222).Select(x => x(r)).ToArray();
                case 223: return r => f.Take(223).Select(x => x(r)).ToArray();
                case 224: return r => f.Take(224).Select(x => x(r)).ToArray();
            }
            // This is reached for a count of zero, twenty-five to two hundred nineteen, or above
            // two hundred twenty-four. The default of a delegate type is null, so the caller
            // receives no function and invoking it throws NullReferenceException.
            return default;
        }
        #endregion
    }
}
