/*
 * Updates a tenant's name, description and property settings, cascades the changes to its
 * descendants, and commits everything with one SaveChangesAsync call. Renaming replaces the last
 * segment of the tenant's slash-separated Path and rebases each descendant path under the new one.
 * Property values and restrictions for the submitted properties are replaced wholesale. Properties
 * that disallow sub-tenant editing also get fresh restrictions on every descendant. For the global
 * tenant only the property part runs.
 */
#pragma warning disable
using GrapeCity.Enterprise.Identity.Database.Interfaces;
using GrapeCity.Enterprise.Identity.Database.Models;
using GrapeCity.Enterprise.Identity.Exceptions;
using GrapeCity.Enterprise.Identity.Extensions;
using GrapeCity.Enterprise.Identity.Utility;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace GrapeCity.Enterprise.Identity.Database.Services
{
    public partial class TenantManagementService : ModelManagementServiceBase<string, TenantModel, TenantBizModel>, ITenantManagementService
    {
        public async Task UpdateTenantAsync(string tenantId, TenantUpdateModel model)
        {
            TenantModel tenant = await DbContext.Tenants.FindAsync(new object[1] { tenantId });
            string partValue = tenant.Name;
            string oldPath = tenant.Path;
            // Deferred query, evaluated again below; because nothing is saved until the end, the
            // database still holds the old paths, so later evaluations find the same rows.
            IQueryable<TenantModel> subTenants;
            if (tenantId != Consts.GlobalTenant.Id)
            {
                // The trailing slash keeps a sibling such as "/root/ab" from matching as a child
                // of "/root/a".
                subTenants = DbContext.Tenants.Where((TenantModel t) => t.Path.StartsWith(string.Format("{0}/", oldPath)));
            }
            else
            {
                subTenants = DbContext.Tenants.Where((TenantModel t) => t.Id != Consts.GlobalTenant.Id);
            }
            if (!Util.IsGlobalTenant(tenantId))
            {
                tenant.Name = model.Name.Trim();
                // Keeps the parent prefix and swaps the last segment: "/root/a" renamed to "b"
                // becomes "/root" + "/" + "b" = "/root/b".
                tenant.Path = tenant.Path.Substring(0, tenant.Path.LastIndexOf('/')) + "/" + tenant.Name;
                // Descendant paths are rewritten only when the trimmed name actually differs from
                // the old one.
                if (partValue != tenant.Name && subTenants.Any())
                {
                    foreach (TenantModel current in subTenants)
                    {
                        // Rebases onto the new path: with oldPath "/root/a", "/root/a/x/y" becomes
                        // "/root/b/x/y".
                        current.Path = current.Path.StartsWith(oldPath + "/")
                            ? tenant.Path + "/" + current.Path.Substring(oldPath.Length + 1)
                            : current.Path;
                    }
                    DbContext.Tenants.UpdateRange(subTenants);
                }
                tenant.Description = model.Description?.Trim();
                DbContext.Tenants.Update(tenant);
            }
            if (!model.Props.IsNullOrEmpty())
            {
                List<GrapeCity.Enterprise.Identity.Models.InvalidTenantPropValueModel> invalidPropValues;
                // Splits the submitted properties into usable values and invalid ones.
                List<TenantPropValueBizModel> propValues = CorrectTenantPropValueModels(tenant, model.Props, out invalidPropValues);
                if (invalidPropValues.Any())
                {
                    // Thrown before SaveChangesAsync, so none of the staged changes are committed.
                    throw new InvalidTenantPropValueModelsException(invalidPropValues);
                }
                if (propValues.Any())
                {
                    IEnumerable<string> propIds = propValues.Select((TenantPropValueBizModel m) => m.Id);
                    // Existing values for the submitted properties are deleted first; a property
                    // whose Values is null is therefore just cleared.
                    DbContext.TenantPropValues.RemoveRange(DbContext.TenantPropValues.Where((TenantPropValueModel tpv) => tpv.TenantId == tenant.Id && propIds.Contains(tpv.TenantPropId)));
                    IEnumerable<TenantPropValueModel> values = propValues.Where((TenantPropValueBizModel m) => m.Values != null).SelectMany((TenantPropValueBizModel m) => ToTenantPropValueModels(tenant, m));
                    await DbContext.TenantPropValues.AddRangeAsync(values);

                    // Each submitted property gets exactly one new restriction row for this
                    // tenant, replacing any old one.
                    DbContext.TenantPropRestrictions.RemoveRange(DbContext.TenantPropRestrictions.Where((TenantPropRestrictionModel r) => r.TenantId == tenant.Id && propIds.Contains(r.TenantPropId)));
                    DbContext.TenantPropRestrictions.AddRange(propValues.Select((TenantPropValueBizModel m) => ToTenantPropRestrictionModel(tenant, m)));
                    IEnumerable<string> notAllowEditingPropIds = propValues.Where((TenantPropValueBizModel m) => !m.AllowSubTenantEditing).Select((TenantPropValueBizModel m) => m.Id);
                    if (notAllowEditingPropIds.Any() && subTenants.Any())
                    {
                        List<string> subTenantIds = subTenants.Select((TenantModel t) => t.Id).ToList();
                        // Existing descendant restrictions for the locked properties; they are
                        // replaced, not merged.
                        List<TenantPropRestrictionModel> list = DbContext.TenantPropRestrictions.Where((TenantPropRestrictionModel r) => subTenantIds.Contains(r.TenantId) && notAllowEditingPropIds.Contains(r.TenantPropId)).ToList();
                        // One new restriction per descendant and locked property.
                        List<TenantPropRestrictionModel> env = subTenantIds.SelectMany((string subTenantId) => ToSubTenantPropRestrictionModels(subTenantId, notAllowEditingPropIds)).ToList();
                        foreach (TenantPropRestrictionModel newRestrict in env)
                        {
                            TenantPropRestrictionModel current2 = list.FirstOrDefault((TenantPropRestrictionModel r) => r.TenantId == newRestrict.TenantId && r.TenantPropId == newRestrict.TenantPropId);
                            if (current2 != null)
                            {
                                // Carries over the descendant's viewing flag so locking editing
                                // does not reset visibility.
                                newRestrict.AllowSubTenantViewing = current2.AllowSubTenantViewing;
                            }
                        }
                        DbContext.TenantPropRestrictions.RemoveRange(list);
                        await DbContext.TenantPropRestrictions.AddRangeAsync(env);
                    }
                }
            }
            // Single commit for renames, values and restrictions together.
            await DbContext.SaveChangesAsync();
        }
    }
}
