/*
 * Contact channel choice, where Email is the default value 0.
 */
namespace GrapeCity.Enterprise.Identity.Models
{
    public enum PreferredContactMode
    {
        Email,
        Phone
    }
}
