using System;

namespace Microsoft.CodeAnalysis;
#pragma warning disable

/// <summary>
/// Indicates that the compiler can emit the attributed type into the assembly it is referenced from.
/// </summary>
[global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
[global::System.Diagnostics.DebuggerNonUserCode]
[global::System.Runtime.CompilerServices.CompilerGenerated]

[global::System.AttributeUsage(
    AttributeTargets.Class
    | AttributeTargets.Struct 
    | AttributeTargets.Interface 
    | AttributeTargets.Enum 
    | AttributeTargets.Delegate
)]
internal sealed class EmbeddedAttribute : global::System.Attribute
{
    /// <summary>
    /// Marker attribute declared locally so the compiler can use it without a reference to another
    /// assembly; it carries no state and is limited to type declarations.
    /// </summary>
    public EmbeddedAttribute() { }
}
