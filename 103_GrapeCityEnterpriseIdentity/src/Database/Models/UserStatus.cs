/*
 * User status is numbered from 1, so the default value 0 matches neither member.
 */
namespace GrapeCity.Enterprise.Identity.Database.Models
{
    public enum UserStatus
    {
        Normal = 1,
        Disabled = 2
    }
}
