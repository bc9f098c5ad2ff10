/*
 * Ways to map external users to local ones: manually, by email, or by mobile.
 */
namespace GrapeCity.Enterprise.Identity.Database.Interfaces
{
    public enum UserMappingMode
    {
        Manual,
        MappingByEmail,
        MappingByMobile
    }
}
