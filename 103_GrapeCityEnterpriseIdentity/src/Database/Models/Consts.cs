using System.Collections.Generic;

namespace GrapeCity.Enterprise.Identity.Database.Models
{
    /// <summary>
    /// Fixed tenant data: the global tenant every user belongs to, and the tenant properties every
    /// tenant has without storing them (they become the "tenant$Id", "tenant$Name", ... claims).
    /// </summary>
    public static class Consts
    {
        public const string GlobalTenantId = "global";

        public static readonly TenantModel GlobalTenant = new TenantModel(GlobalTenantId, null, "Global", null)
        {
            Path = "/",
            Order = 0
        };

        public static readonly IEnumerable<TenantPropModel> BuiltInTenantProps = new[]
        {
            new TenantPropModel(TenantClaims.Id) { Id = TenantClaims.Id },
            new TenantPropModel(TenantClaims.Name) { Id = TenantClaims.Name },
            new TenantPropModel(TenantClaims.Path) { Id = TenantClaims.Path },
            new TenantPropModel(TenantClaims.IdPath) { Id = TenantClaims.IdPath },
        };
    }
}
