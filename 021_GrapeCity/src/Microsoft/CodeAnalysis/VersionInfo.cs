using System;

namespace Microsoft.CodeAnalysis
{
    // In order to convince the C# 9 compiler to work with the older framework versions, we need to do the following:
    // 1. The compiler looks for this specific type name in order to produce warnings - despire the name, this isn't
    // exclusively for code analyzers, but any user code can cause the compiler to emit!
    // 2. We need this to appear in all assemblies that are using nullable, because the compiler also produces internal
    // versions of these if it detects that they are missing.
    internal sealed class EmbeddedAttribute : System.Attribute
    {
        /// <summary>
        /// Marks these attribute definitions as embedded, so the compiler accepts them in place of
        /// the copies it would otherwise generate.
        /// </summary>
        public EmbeddedAttribute() { }
    }
}

namespace System.Runtime.CompilerServices
{
    // Required to decorate anything that uses ? on reference types
    // Also, format of the constructor changed between c# 8 compilers and c# 9, so we need our own definition in
    // order to be compatible with all of the runtimes the compiler supports
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event | AttributeTargets.Parameter | AttributeTargets.ReturnValue | AttributeTargets.GenericParameter, AllowMultiple = false, Inherited = false)]
    [Microsoft.CodeAnalysis.EmbeddedAttribute]
    internal sealed partial class NullableAttribute : Attribute
    {
        /// <summary>
        /// A single flag applies to the whole annotated type. The array form holds one flag per
        /// type position, covering nested generic arguments.
        /// </summary>
        public NullableAttribute(byte c)
        {
            NullableFlags = new[] { c };
        }

        public NullableAttribute(byte[] c)
        {
            NullableFlags = c;
        }
    }

    // Required, because the c# 8 compiler passes the annotationd differently to c# 9
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Method | AttributeTargets.Interface | AttributeTargets.Delegate, AllowMultiple = false, Inherited = false)]
    [Microsoft.CodeAnalysis.EmbeddedAttribute]
    internal sealed partial class NullableContextAttribute : Attribute
    {
        /// <summary>
        /// Sets the default nullability for members in the annotated scope that carry no
        /// NullableAttribute of their own.
        /// </summary>
        public NullableContextAttribute(byte c)
        {
            Flag = c;
        }
    }
}
