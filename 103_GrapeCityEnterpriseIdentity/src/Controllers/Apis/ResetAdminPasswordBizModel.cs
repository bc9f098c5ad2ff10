/*
 * Pairs a token string with a new password string, unvalidated here.
 */
namespace GrapeCity.Enterprise.Identity.Controllers.Apis
{
    public class ResetAdminPasswordBizModel
    {
        public string Token { get; set; }

        public string Password { get; set; }
    }
}
