/*
 * Compares arrays by content so they can serve as dictionary or set keys: equality is checked
 * element by element with object.Equals, and the hash combines each element's hash in order.
 */
namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.Core
{
    using System.Collections.Generic;

    public class ArrayComparer<TElement> : IEqualityComparer<TElement[]>
    {
        public int GetHashCode(TElement[] array)
        {
            if (array != null)
            {
                // The hash starts at 17 and multiplies by 23 before adding each element, so
                // element order matters. For example, {1,2} with int hashes gives (17*23+1)*23+2 =
                // 9018, and overflow wraps in the default unchecked context.
                var hashCode = 17;
                foreach (var e in array)
                {
                    hashCode = (hashCode * 23) + (e == null ? 0 : e.GetHashCode());
                }

                return hashCode;
            }

            return 0;
        }

        public bool Equals(TElement[] firstArray, TElement[] secondArray)
        {
            // The same reference counts as equal before any length check, and that includes both
            // arrays being null.
            if (firstArray == secondArray)
            {
                return true;
            }

            if (firstArray != null && secondArray != null && firstArray.Length == secondArray.Length)
            {
                for (int i = 0; i < firstArray.Length; i++)
                {
                    if (!object.Equals(firstArray[i], secondArray[i]))
                    {
                        return false;
                    }
                }

                return true;
            }

            return false;
        }
    }
}
