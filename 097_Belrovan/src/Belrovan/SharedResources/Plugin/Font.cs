/*
 * An empty class with no members, so an instance carries no data.
 */
namespace Belrovan.SharedResources.Plugin
{
    public class Font
    {
    }
}
