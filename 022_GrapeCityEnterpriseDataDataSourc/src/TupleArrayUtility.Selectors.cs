using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    public static partial class TupleArrayUtility
    {
        /// <summary>
        /// Turns n cell functions into one selector that returns an object[] holding f[0](r) … f[n-1](r).
        /// </summary>
        public static Func<TRow, object[]> MakeFuncsToArraySelector<TRow>(this IList<Func<TRow, object>> f)
        {
            var funcs = new Func<TRow, object>[f.Count];
            f.CopyTo(funcs, 0);
            return r =>
            {
                var array = new object[funcs.Length];
                for (int i = 0; i < funcs.Length; i++)
                {
                    array[i] = funcs[i](r);
                }
                return array;
            };
        }

        /// <summary>
        /// Reads item <paramref name="index"/> of a boxed ValueTuple of <paramref name="itemCount"/> items made
        /// by MakeFuncsToTupleSelector (nested Rest tuples included).
        /// </summary>
        public static Func<object, object> MakeItemSelector(int itemCount, int index)
        {
            if (index < 0 || index >= itemCount)
            {
                throw new ArgumentOutOfRangeException(nameof(index));
            }
            return tuple => ((ITuple)tuple)[index];
        }
    }
}
