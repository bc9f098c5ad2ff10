/*
 * The value kinds a tenant property can declare: text, boolean, number and password.
 */
namespace GrapeCity.Enterprise.Identity.Database.Models
{
    public enum TenantPropValueType
    {
        Text,
        Boolean,
        Number,
        Password
    }
}
