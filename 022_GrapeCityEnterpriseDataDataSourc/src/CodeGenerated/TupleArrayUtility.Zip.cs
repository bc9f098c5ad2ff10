/*
 * Combines two to six arrays position by position into one array of value tuples. Every overload
 * follows the same steps: take the longest input length, allocate the result, then fill each slot,
 * cycling the shorter arrays from their start. The two Select helpers go the other way and project
 * each row of such a tuple array into one value or into an object array of several values. No
 * state is shared between calls.
 */
using System;
using System.Data;
using System.Linq;
using System.Transactions;

namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    /// <summary>
    /// 提供把各种数组转成元组数组的方法
    /// </summary>
    public static partial class TupleArrayUtility
    {
        /// <summary>
        /// 把 n 个数组组装成一个 n 元的元组数组
        /// </summary>
        public static (T1, T2, T3, T4, T5, T6)[] Zip<T1, T2, T3, T4, T5, T6>(
            T1[] Arr1,
            T2[] Arr2,
            T3[] Arr3,
            T4[] Arr4,
            T5[] Arr5,
            T6[] Arr6
        )
        {
            // The result is as long as the longest input, not the shortest, so shorter arrays wrap
            // around instead of truncating the output.
            var arrLen = new int[] {
                    Arr1.Length,
                    Arr2.Length,
                    Arr3.Length,
                    Arr4.Length,
                    Arr5.Length,
                    Arr6.Length
                }.Max();
            // Value tuples are structs, so every slot starts as default and is overwritten exactly
            // once by the loop below.
            var rtnArr = new (T1, T2, T3, T4, T5, T6)[arrLen];

            for (int i = 0; i < arrLen; i++)
            {
                // Modulo makes each shorter array repeat: with lengths 3 and 2, index 2 yields
                // (Arr1[2], Arr2[0]). Every array must be non-empty unless all of them are,
                // because a zero length would divide by zero here. When all are empty, arrLen is 0
                // and this line never runs.
                rtnArr[i] = (
Arr1[i % Arr1.Length],
Arr2[i % Arr2.Length],
Arr3[i % Arr3.Length],
Arr4[i % Arr4.Length],
Arr5[i % Arr5.Length],
Arr6[i % Arr6.Length]
                );
            }

            return rtnArr;
        }

        /// <summary>
        /// 把 n 个数组组装成一个 n 元的元组数组
        /// </summary>
        public static (T1, T2, T3, T4, T5)[] Zip<T1, T2, T3, T4, T5>(
            T1[] Arr1,
            T2[] Arr2,
            T3[] Arr3,
            T4[] Arr4,
            T5[] Arr5
        )
        {
            // This overload uses the same longest-length rule as the six-array one, and a null
            // array fails here when its Length is read.
            var arrLen = new int[] {
                    Arr1.Length,
                    Arr2.Length,
                    Arr3.Length,
                    Arr4.Length,
                    Arr5.Length
                }.Max();
            var rtnArr = new (T1, T2, T3, T4, T5)[arrLen];

            for (int i = 0; i < arrLen; i++)
            {
                rtnArr[i] = (
Arr1[i % Arr1.Length],
Arr2[i % Arr2.Length],
Arr3[i % Arr3.Length],
Arr4[i % Arr4.Length],
Arr5[i % Arr5.Length]
                );
            }

            return rtnArr;
        }

        /// <summary>
        /// 把 n 个数组组装成一个 n 元的元组数组
        /// </summary>
        public static (T1, T2, T3, T4)[] Zip<T1, T2, T3, T4>(
            T1[] Arr1,
            T2[] Arr2,
            T3[] Arr3,
            T4[] Arr4
        )
        {
            var arrLen = new int[] {
                    Arr1.Length,
                    Arr2.Length,
                    Arr3.Length,
                    Arr4.Length
                }.Max();
            var rtnArr = new (T1, T2, T3, T4)[arrLen];

            for (int i = 0; i < arrLen; i++)
            {
                // A single-element array acts as a constant column, and its one value is repeated
                // in every tuple.
                rtnArr[i] = (
Arr1[i % Arr1.Length],
Arr2[i % Arr2.Length],
Arr3[i % Arr3.Length],
Arr4[i % Arr4.Length]
                );
            }

            return rtnArr;
        }

        /// <summary>
        /// 把 n 个数组组装成一个 n 元的元组数组
        /// </summary>
        public static (T1, T2, T3)[] Zip<T1, T2, T3>(
            T1[] Arr1,
            T2[] Arr2,
            T3[] Arr3
        )
        {
            var arrLen = new int[] {
                    Arr1.Length,
                    Arr2.Length,
                    Arr3.Length
                }.Max();
            var rtnArr = new (T1, T2, T3)[arrLen];

            for (int i = 0; i < arrLen; i++)
            {
                // With lengths 1, 4 and 2, the result has 4 rows, Arr1[0] appears in each, and the
                // third array alternates Arr3[0], Arr3[1], Arr3[0], Arr3[1].
                rtnArr[i] = (
Arr1[i % Arr1.Length],
Arr2[i % Arr2.Length],
Arr3[i % Arr3.Length]
                );
            }

            return rtnArr;
        }

        /// <summary>
        /// 把 n 个数组组装成一个 n 元的元组数组
        /// </summary>
        public static (T1, T2)[] Zip<T1, T2>(
            T1[] Arr1,
            T2[] Arr2
        )
        {
            var arrLen = new int[] {
                    Arr1.Length,
                    Arr2.Length
                }.Max();
            var rtnArr = new (T1, T2)[arrLen];

            for (int i = 0; i < arrLen; i++)
            {
                // Equal lengths give a plain pairwise zip, while lengths 4 and 2 give rows
                // (a0,b0), (a1,b1), (a2,b0), (a3,b1).
                rtnArr[i] = (
Arr1[i % Arr1.Length],
Arr2[i % Arr2.Length]
                );
            }

            // The result is a new array, and the input arrays are only read, never modified.
            return rtnArr;
        }

        /// <summary>
        /// 元组数组的一列
        /// </summary>
        public static Tout[] Select<Tin, Tout>(Tin[] rows, Func<Tin, Tout> f)
            => rows.Select(f).ToArray();

        /// <summary>
        /// 元组数组的几列
        /// </summary>
        public static object[][] Select<Tin>(Tin[] rows, params Func<Tin, object>[] selectors)
            => rows.Select(new Func<Tin, object[]>(r => selectors.Select(f => f(r)).ToArray())).ToArray();
    }
}
