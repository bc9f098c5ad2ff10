/*
 * Carries one user email string, with no validation done here.
 */
namespace GrapeCity.Enterprise.Identity.Controllers.Apis
{
    public class ForgotPasswordBizModel
    {
        public string UserEmail { get; set; }
    }
}
