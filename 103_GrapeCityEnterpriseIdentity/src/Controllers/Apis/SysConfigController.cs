/*
 * Request body models: one holds a string payload, the other a global-tenant visibility flag.
 */
namespace GrapeCity.Enterprise.Identity.Controllers.Apis
{
    public class SysConfigDataModel
    {
        public string Data { get; set; }
    }

    public class GlobalTenantUpdateModel
    {
        public bool ShowGlobalTenant { get; set; }
    }
}
