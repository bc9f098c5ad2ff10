namespace Microsoft.CodeAnalysis
{
    /// <summary>
    /// Indicates that the specified symbol was authored in source code that is
    /// not part of this compilation.  Compiler generated code is considered
    /// "part of the compilation" whether or not it is marked with this attribute.
    /// </summary>
    internal sealed class EmbeddedAttribute : System.Attribute
    {
    }
}
