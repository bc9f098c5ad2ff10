using System.Collections.Generic;

namespace Belrovan.Data.Abstraction.Impl
{
    /// <summary>
    /// Equality of boxed column values, DBNull included.
    /// </summary>
    public sealed class CustomObjectEqualityComparer : IEqualityComparer<object>
    {
        public static readonly CustomObjectEqualityComparer Default = new CustomObjectEqualityComparer();

        private CustomObjectEqualityComparer()
        {
        }

        public new bool Equals(object x, object y) => object.Equals(x, y);

        public int GetHashCode(object obj) => obj?.GetHashCode() ?? 0;
    }
}
