/*
 * Turns a list of per-field getters into one function that maps a row of type T to an object
 * array, where element i holds getter i's result. Lists of one to eight getters get a lambda with
 * a fixed array literal, longer lists get a loop, and an empty list throws.
 */
namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    using System;
    using System.Collections.Generic;

    public static partial class TupleArrayUtility
    {
        /// <summary>
        /// The returned lambdas hold a reference to the list, not a copy, and index into it on
        /// every call.
        /// </summary>
        public static Func<T, object[]> GetTupleArray<T>(List<Func<T, object>> fieldGetter)
        {
            switch (fieldGetter.Count)
            {
                case 0:
                    // An empty getter list is rejected when the function is built, not when it is
                    // called.
                    throw new InvalidOperationException();
                case 1:
                    return (T r) => new object[] { fieldGetter[0](r) };
                case 2:
                    return (T r) => new object[] { fieldGetter[0](r), fieldGetter[1](r) };
                case 3:
                    return (T r) => new object[] { fieldGetter[0](r), fieldGetter[1](r), fieldGetter[2](r) };
                case 4:
                    return (T r) => new object[] { fieldGetter[0](r), fieldGetter[1](r), fieldGetter[2](r), fieldGetter[3](r) };
                case 5:
                    return (T r) => new object[] { fieldGetter[0](r), fieldGetter[1](r), fieldGetter[2](r), fieldGetter[3](r), fieldGetter[4](r) };
                case 6:
                    return (T r) => new object[] { fieldGetter[0](r), fieldGetter[1](r), fieldGetter[2](r), fieldGetter[3](r), fieldGetter[4](r), fieldGetter[5](r) };
                case 7:
                    return (T r) => new object[] { fieldGetter[0](r), fieldGetter[1](r), fieldGetter[2](r), fieldGetter[3](r), fieldGetter[4](r), fieldGetter[5](r), fieldGetter[6](r) };
                case 8:
                    return (T r) => new object[] { fieldGetter[0](r), fieldGetter[1](r), fieldGetter[2](r), fieldGetter[3](r), fieldGetter[4](r), fieldGetter[5](r), fieldGetter[6](r), fieldGetter[7](r) };
                default:
                    {
                        // Count is read once here, so each call fills exactly that many slots; for
                        // example, ten getters give a ten-element array.
                        int count = fieldGetter.Count;

                        return (T r) =>
                        {
                            var array = new object[count];
                            for (int i = 0; i < count; i++)
                            {
                                array[i] = fieldGetter[i](r);
                            }

                            return array;
                        };
                    }
            }
        }
    }
}
