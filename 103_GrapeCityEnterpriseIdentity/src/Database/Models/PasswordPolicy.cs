/*
 * Password strength levels with the explicit values 0, 10 and 20.
 */
namespace GrapeCity.Enterprise.Identity.Database.Models
{
    public enum PasswordPolicy
    {
        WeakPasswordPolicy=0,
        NormalPasswordPolicy = 10,
        StrongPasswordPolicy = 20
    }
}
