namespace System.Runtime.CompilerServices
{
    /// <summary>
    /// Specifies the nullability on all parts of a type that is being compiled with
    /// Nullable Reference Types enabled: generic type parameters, array elements and nested types.
    /// </summary>
    [AttributeUsage(
        AttributeTargets.Class |
        AttributeTargets.Event |
        AttributeTargets.Field |
        AttributeTargets.GenericParameter |
        AttributeTargets.Parameter |
        AttributeTargets.Property |
        AttributeTargets.ReturnValue,
        AllowMultiple = false,
        Inherited = false)]
    internal sealed partial class NullableAttribute : Attribute
    {
        /// <summary>
        /// Specifies the nullability of all parts of a type that is being compiled with
        /// Nullable Reference Types enabled.
        /// </summary>
        public NullableAttribute(byte d)
        {
            // A single byte applies one nullability flag to every part of the type.
            NullableFlags = new[] { d };
        }

        /// <summary>
        /// Specifies the nullability of all parts of a type that is being compiled with
        /// Nullable Reference Types enabled. The array is filled in depth-first order of all parts of each type.
        /// </summary>
        public NullableAttribute(byte[] d)
        {
            // Keeps the caller's array as given; it holds one flag per type part in depth-first
            // order.
            NullableFlags = d;
        }
    }
}
