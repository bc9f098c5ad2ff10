/*
 * Flattens a tenant, from either a TenantModel or a TenantBizModel, into id, name, path and a flag
 * saying whether it is the default tenant.
 */
using GrapeCity.Enterprise.Identity.Database.Models;

namespace GrapeCity.Enterprise.Identity.Controllers.Apis
{
    public class UserTenantBizModel
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string Path { get; set; }

        public bool IsDefault { get; set; }

        public UserTenantBizModel(TenantModel model, TenantModel defaultTenant)
        {
            this.Id = model.Id;
            this.Name = model.Name;
            this.Path = model.Path;
            // A null default marks nothing as default; ids "a" and "A" give false, since string
            // equality is case-sensitive.
            this.IsDefault = defaultTenant != null && model.Id == defaultTenant.Id;
        }

        public UserTenantBizModel(TenantBizModel model, TenantModel defaultTenant)
        {
            this.Id = model.Id;
            this.Name = model.Name;
            this.Path = model.Path;
            // Same rule as the TenantModel constructor, so both sources agree.
            this.IsDefault = defaultTenant != null && model.Id == defaultTenant.Id;
        }
    }
}
