/*
 * Sort direction, where ascending is the default value 0.
 */
namespace GrapeCity.Enterprise.Identity.Models
{
    public enum OrderType
    {
        ASC=0,
        DESC=1
    }
}
