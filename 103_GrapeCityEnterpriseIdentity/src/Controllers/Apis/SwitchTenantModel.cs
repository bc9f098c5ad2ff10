/*
 * Holds one tenant id string, not checked against any tenant here.
 */
namespace GrapeCity.Enterprise.Identity.Controllers.Apis
{
    public class SwitchTenantModel
    {
        public string TenantId { get; set; }
    }
}
