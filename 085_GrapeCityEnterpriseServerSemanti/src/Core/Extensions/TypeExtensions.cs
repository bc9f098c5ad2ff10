using System;
using System.Linq;

namespace GrapeCity.Enterprise.Server.Semantic.Core.Extensions
{
    internal static class TypeExtensions
    {
        private static readonly Type[] IntegralTypes =
        {
            typeof(sbyte), typeof(byte), typeof(short), typeof(ushort), typeof(int), typeof(uint), typeof(long), typeof(ulong)
        };

        private static readonly Type[] NumericTypes = IntegralTypes.Concat(new[] { typeof(float), typeof(double), typeof(decimal) }).ToArray();

        /// <summary>
        /// True when a value of type <paramref name="from"/> can be converted to <paramref name="to"/>:
        /// the types are assignable, both are numeric, or the target is a string.
        /// </summary>
        public static bool IsCastableTo(this Type from, Type to)
        {
            if (from == null || to == null)
            {
                return false;
            }
            from = Nullable.GetUnderlyingType(from) ?? from;
            to = Nullable.GetUnderlyingType(to) ?? to;
            return to.IsAssignableFrom(from)
                || (NumericTypes.Contains(from) && NumericTypes.Contains(to))
                || to == typeof(string);
        }
    }
}
