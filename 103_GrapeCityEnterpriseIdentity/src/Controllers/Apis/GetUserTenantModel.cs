/*
 * Pairs a user name with a password as plain, unchecked strings.
 */
namespace GrapeCity.Enterprise.Identity.Controllers.Apis
{
    public class GetUserTenantModel
    {
        public string UserName { get; set; }

        public string Password { get; set; }
    }
}
