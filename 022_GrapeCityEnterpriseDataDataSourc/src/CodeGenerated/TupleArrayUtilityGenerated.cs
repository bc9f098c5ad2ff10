/*
 * Turns a row of type Tin into an object array with one slot per getter, in getter order.
 * toGetters compiles the expression that getExpressionOfGetters builds and returns the compiled
 * result as a list of per-slot getters. ValueGetters wraps that list in one delegate that calls
 * each getter on the row. The list is built once per ValueGetters call and captured by the
 * returned delegate, so that delegate can be reused across many rows without compiling again.
 */
using System;
using System.Collections.Generic;

#nullable disable warnings

namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    public static partial class TupleArrayUtility
    {
        /// <summary>
        /// Returns whatever the compiled expression yields; ValueGetters reads the entries by
        /// position, starting at index 0.
        /// </summary>
        static List<Func<Tin, object>> toGetters<Tin>(Type[] outputTypes)
        {
            var dynMethod = getExpressionOfGetters<Tin>(outputTypes);
            var f = dynMethod.Compile();
            return f;
        }

        public static Func<Tin, object[]> ValueGetters<Tin>(Type[] outputTypes)
        {
            // Compilation runs here, once, when the delegate is created, not each time a row is
            // read.
            var getters = toGetters<Tin>(outputTypes);
            // Counts 1 to 7 each get a fixed array literal with no loop; for example, three types
            // return f3, which for row r yields { getters[0](r), getters[1](r), getters[2](r) }.
            switch (outputTypes.Length)
            {
                // An empty type list throws after the getters have already been built, and no
                // delegate is returned.
                case 0:
                    throw new InvalidOperationException();
                case 1:
                    Func<Tin, object[]> f1 = r => {
                        return new object[] {
                            getters[0](r)
                        };
                    };
                    return f1;
                case 2:
                    Func<Tin, object[]> f2 = r => {
                        return new object[] {
                            getters[0](r),
                            getters[1](r)
                        };
                    };
                    return f2;
                case 3:
                    Func<Tin, object[]> f3 = r => {
                        return new object[] {
                            getters[0](r),
                            getters[1](r),
                            getters[2](r)
                        };
                    };
                    return f3;
                case 4:
                    Func<Tin, object[]> f4 = r => {
                        return new object[] {
                            getters[0](r),
                            getters[1](r),
                            getters[2](r),
                            getters[3](r)
                        };
                    };
                    return f4;
                case 5:
                    Func<Tin, object[]> f5 = r => {
                        return new object[] {
                            getters[0](r),
                            getters[1](r),
                            getters[2](r),
                            getters[3](r),
                            getters[4](r)
                        };
                    };
                    return f5;
                case 6:
                    Func<Tin, object[]> f6 = r => {
                        return new object[] {
                            getters[0](r),
                            getters[1](r),
                            getters[2](r),
                            getters[3](r),
                            getters[4](r),
                            getters[5](r)
                        };
                    };
                    return f6;
                case 7:
                    Func<Tin, object[]> f7 = r => {
                        return new object[] {
                            getters[0](r),
                            getters[1](r),
                            getters[2](r),
                            getters[3](r),
                            getters[4](r),
                            getters[5](r),
                            getters[6](r)
                        };
                    };
                    return f7;
                // Eight or more types use a loop instead, and its array size follows getters.Count
                // rather than outputTypes.Length.
                default:
                    return r => {
                        // A new array is allocated on every call, so arrays returned for different
                        // rows are never the same instance.
                        var ret = new object[getters.Count];
                        for (var i =0;i<getters.Count;i++)
                        {
                            var getter = getters[i];
                            // Slot i holds the result of getter i, so the array keeps the same
                            // order as the getter list.
                            ret[i] = getter(r);
                        }

                        return ret;
                    };
                
            }
        }
    }
}
