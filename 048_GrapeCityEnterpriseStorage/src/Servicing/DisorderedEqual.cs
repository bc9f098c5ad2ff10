/*
 * An extension method that compares two arrays as sets, ignoring element order.
 */
using System.Linq;

namespace GrapeCity.Enterprise.Storage.Servicing
{
    internal static class DisorderedEqual
    {
        /// <summary>
        /// 检查主目标数组和子查询数组中的元素是否完全相同
        /// 且不考虑他们之间的顺序.
        /// </summary>
        public static bool DisorderedEquals<T>(this T[] left, T[] right)
        {
            if (left.Length == 0 && right.Length == 0)
                return true;
            if (left.Length == 0 || right.Length == 0)
                return false;
            // Except is set-based with T's default equality, so duplicates are ignored: [a, a, b]
            // equals [b, a].
            return !left.Except(right).Any()
                && !right.Except(left).Any();
        }

    }
}
