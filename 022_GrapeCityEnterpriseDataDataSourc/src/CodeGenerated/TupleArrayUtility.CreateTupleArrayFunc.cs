/*
 * Turns two to eight typed per-element selectors into one function that maps an element to an
 * object array of their results. Each overload wraps every selector as a Func<TIn, object>, which
 * boxes value-type results, and stores the wrappers in a list captured by the returned closure.
 * Each call of that closure runs the selectors once, in argument order, and returns a new array
 * whose slot i holds the result of fi.
 */
namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    using System;
    using System.Collections.Generic;

    public static partial class TupleArrayUtility
    {
        /// <summary>
        /// Nothing runs at creation time, so a null selector only fails, with a
        /// NullReferenceException, when the returned function is called.
        /// </summary>
        public static Func<TIn, object[]> CreateTupleArrayFunc<TIn, T0, T1>(Func<TIn, T0> f0, Func<TIn, T1> f1)
        {
            // The wrapper lambdas capture the selector parameters, so the list keeps every
            // selector alive for as long as the returned function lives.
            var list = new List<Func<TIn, object>> { (TIn e) => f0(e), (TIn e) => f1(e) };
            // A fresh array is built on every call. For example, if f0 returns 5 and f1 returns
            // "a" for an element, the result is {5, "a"}, with 5 boxed as object.
            return element => new object[] { list[0](element), list[1](element) };
        }

        /// <summary>
        /// Same pattern with three selectors; slot order follows f0, f1, f2.
        /// </summary>
        public static Func<TIn, object[]> CreateTupleArrayFunc<TIn, T0, T1, T2>(Func<TIn, T0> f0, Func<TIn, T1> f1, Func<TIn, T2> f2)
        {
            var list = new List<Func<TIn, object>> { (TIn e) => f0(e), (TIn e) => f1(e), (TIn e) => f2(e) };
            return element => new object[] { list[0](element), list[1](element), list[2](element) };
        }

        public static Func<TIn, object[]> CreateTupleArrayFunc<TIn, T0, T1, T2, T3>(Func<TIn, T0> f0, Func<TIn, T1> f1, Func<TIn, T2> f2, Func<TIn, T3> f3)
        {
            var list = new List<Func<TIn, object>> { (TIn e) => f0(e), (TIn e) => f1(e), (TIn e) => f2(e), (TIn e) => f3(e) };
            return element => new object[] { list[0](element), list[1](element), list[2](element), list[3](element) };
        }

        public static Func<TIn, object[]> CreateTupleArrayFunc<TIn, T0, T1, T2, T3, T4>(Func<TIn, T0> f0, Func<TIn, T1> f1, Func<TIn, T2> f2, Func<TIn, T3> f3, Func<TIn, T4> f4)
        {
            var list = new List<Func<TIn, object>> { (TIn e) => f0(e), (TIn e) => f1(e), (TIn e) => f2(e), (TIn e) => f3(e), (TIn e) => f4(e) };
            return element => new object[] { list[0](element), list[1](element), list[2](element), list[3](element), list[4](element) };
        }

        public static Func<TIn, object[]> CreateTupleArrayFunc<TIn, T0, T1, T2, T3, T4, T5>(Func<TIn, T0> f0, Func<TIn, T1> f1, Func<TIn, T2> f2, Func<TIn, T3> f3, Func<TIn, T4> f4, Func<TIn, T5> f5)
        {
            var list = new List<Func<TIn, object>> { (TIn e) => f0(e), (TIn e) => f1(e), (TIn e) => f2(e), (TIn e) => f3(e), (TIn e) => f4(e), (TIn e) => f5(e) };
            return element => new object[] { list[0](element), list[1](element), list[2](element), list[3](element), list[4](element), list[5](element) };
        }

        public static Func<TIn, object[]> CreateTupleArrayFunc<TIn, T0, T1, T2, T3, T4, T5, T6>(Func<TIn, T0> f0, Func<TIn, T1> f1, Func<TIn, T2> f2, Func<TIn, T3> f3, Func<TIn, T4> f4, Func<TIn, T5> f5, Func<TIn, T6> f6)
        {
            var list = new List<Func<TIn, object>> { (TIn e) => f0(e), (TIn e) => f1(e), (TIn e) => f2(e), (TIn e) => f3(e), (TIn e) => f4(e), (TIn e) => f5(e), (TIn e) => f6(e) };
            return element => new object[] { list[0](element), list[1](element), list[2](element), list[3](element), list[4](element), list[5](element), list[6](element) };
        }

        /// <summary>
        /// Eight is the largest arity here; a caller needing more selectors has no matching
        /// overload.
        /// </summary>
        public static Func<TIn, object[]> CreateTupleArrayFunc<TIn, T0, T1, T2, T3, T4, T5, T6, T7>(Func<TIn, T0> f0, Func<TIn, T1> f1, Func<TIn, T2> f2, Func<TIn, T3> f3, Func<TIn, T4> f4, Func<TIn, T5> f5, Func<TIn, T6> f6, Func<TIn, T7> f7)
        {
            var list = new List<Func<TIn, object>> { (TIn e) => f0(e), (TIn e) => f1(e), (TIn e) => f2(e), (TIn e) => f3(e), (TIn e) => f4(e), (TIn e) => f5(e), (TIn e) => f6(e), (TIn e) => f7(e) };
            // Index 7 comes from f7, and selectors run left to right, so any side effects happen
            // in argument order.
            return element => new object[] { list[0](element), list[1](element), list[2](element), list[3](element), list[4](element), list[5](element), list[6](element), list[7](element) };
        }
    }
}
