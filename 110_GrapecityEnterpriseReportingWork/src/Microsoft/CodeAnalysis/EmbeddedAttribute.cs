/*
 * Declares an empty sealed attribute; being internal, only this assembly sees it.
 */
namespace Microsoft.CodeAnalysis
{
  internal sealed class EmbeddedAttribute : System.Attribute
  {
  }
}
