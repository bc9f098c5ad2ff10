/*
 * Public set of portal color themes, numbered from 0 for Default to 9 for MinimalBlue.
 */
namespace Belrovan.Server.ViewData.Models
{
    public enum PortalTheme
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
