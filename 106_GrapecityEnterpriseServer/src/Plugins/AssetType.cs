/*
 * Kinds of plug-in asset files, with fixed numeric values 0 through 3.
 */
namespace Grapecity.Enterprise.Server.Plugins
{
    public enum AssetType
    {
        Js = 0,
        Css = 1,
        Sass = 2,
        Other =3
    }
}
