/*
 * Internal theme enum with the same members and values as the public PortalTheme in
 * ViewData.Models.
 */
namespace Grapecity.Enterprise.Server.Services
{
    internal enum PortalTheme
    {
        Default,
        Light,
        ARS,
        Blue,
        Red,
        Forest,
        DarkForest,
        Green,
        WarmLight,
        MinimalBlue,
    }
}
