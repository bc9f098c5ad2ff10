using GrapeCity.Enterprise.Identity.Database.Models;

namespace GrapeCity.Enterprise.Identity.Database.Services;

public partial class TenantManagementService
{
    /// <summary>
    /// One value row per value of the property.
    /// </summary>
    private static IEnumerable<TenantPropValueModel> ToTenantPropValueModels(TenantModel tenant, TenantPropValueBizModel model)
    {
        return model.Values.Select(v => new TenantPropValueModel(tenant.Id, model.Id, v));
    }

    /// <summary>
    /// The tenant's restriction row of the property.
    /// </summary>
    private static TenantPropRestrictionModel ToTenantPropRestrictionModel(TenantModel tenant, TenantPropValueBizModel model)
    {
        return new TenantPropRestrictionModel(tenant.Id, model.Id, model.AllowSubTenantEditing, model.AllowSubTenantViewing);
    }

    /// <summary>
    /// Restriction rows that lock the properties from editing in a sub-tenant.
    /// </summary>
    private static IEnumerable<TenantPropRestrictionModel> ToSubTenantPropRestrictionModels(string subTenantId, IEnumerable<string> propIds)
    {
        return propIds.Select(id => new TenantPropRestrictionModel(subTenantId, id, false));
    }
}
