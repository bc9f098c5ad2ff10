/*
 * Works out each tenant's property values and its editing and viewing flags across the tenant
 * hierarchy, and offers create, read, update and delete for tenant property definitions.
 * GetTenantBizModelsAsync starts at the root tenants and works downward. Each root's properties
 * come from GetTenantPropValueBizModel, which scans the global tenant and the tenant's path
 * ancestors. Each child's properties are derived from its parent's already-built model.
 * GetTenantPropValueBizModelsAsync applies the same per-property rules to a single tenant. The
 * remaining methods act directly on DbContext. Add and Update trim names, and Update deletes extra
 * values when a property stops being multivalued.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GrapeCity.Enterprise.Identity.Database.Interfaces;
using GrapeCity.Enterprise.Identity.Database.Models;
using GrapeCity.Enterprise.Identity.Utility;
using GrapeCity.Enterprise.Identity.Extensions;
using Microsoft.EntityFrameworkCore;

namespace GrapeCity.Enterprise.Identity.Database.Services
{
    public partial class TenantManagementService :
        ModelManagementServiceBase<string, TenantModel, TenantBizModel>,
        ITenantManagementService
    {
        /// <summary>
        /// Returns a flat list. Every model at one level is added first, then the descendants of
        /// each of those models in turn, so a parent always comes before its children.
        /// </summary>
        private async Task<IEnumerable<TenantBizModel>> GetTenantBizModelsAsync(
            IEnumerable<TenantModel> tenants,
            IEnumerable<TenantPropModel> props,
            IEnumerable<TenantPropValueModel> propValues,
            IEnumerable<TenantPropRestrictionModel> propRestrictions,
            TenantBizModel parentTenant)
        {
            var models = new List<TenantBizModel>();

            // With a parent given, children inherit from the parent's resolved Props instead of
            // scanning ancestors again.
            if (parentTenant != null)
            {
                var t = tenants.Where(t => t.ParentTenantId == parentTenant.Id);
                if (t.Any())
                {
                    var theModels = t.Select(t =>
                    {
                        var pv = props.Select(p =>
                        {
                            var pr = propRestrictions.FirstOrDefault(r => r.TenantId == t.Id && r.TenantPropId == p.Id);

                            // First requires the parent's Props to hold an entry for every prop in
                            // props; if one is missing, First throws.
                            var pp = parentTenant.Props.First(pp => pp.Id == p.Id);

                            // The child's effective flag is the parent's flag ANDed with the
                            // child's own restriction, and a missing restriction counts as
                            // allowed. Example: the parent allows editing but the child's
                            // restriction sets it false, so the result is false.
                            var allowSubTenantEditing = pp.AllowSubTenantEditing && (pr == null || pr.AllowSubTenantEditing);
                            var allowSubTenantViewing = pp.AllowSubTenantViewing && (pr == null || pr.AllowSubTenantViewing);

                            List<string> value = null;
                            // When the parent forbids sub-tenant editing, the child takes the
                            // parent's values and any values stored for the child are ignored.
                            if (!pp.AllowSubTenantEditing)
                            {
                                value = pp.Values;
                            }
                            else
                            {
                                var tpv = propValues
                                    .Where(v => v.TenantId == t.Id && v.TenantPropId == p.Id && !string.IsNullOrEmpty(v.Value))
                                    .Select(v => v.Value);
                                // Null and empty values are filtered out above. A child with no
                                // remaining values falls back to the parent's values.
                                value = tpv.Any() ? tpv.ToList() : pp.Values;
                            }

                            // The parent's own flags fill the inherited arguments, and the
                            // combined flags fill the effective ones.
                            return new TenantPropValueBizModel(p, pp.AllowSubTenantEditing, allowSubTenantEditing,
                                pp.AllowSubTenantViewing, allowSubTenantViewing, value);
                        });
                        return new TenantBizModel(t, pv);
                    });
                    models.AddRange(theModels);
                    foreach (var theModel in theModels)
                    {
                        models.AddRange(await GetTenantBizModelsAsync(tenants, props, propValues, propRestrictions, theModel));
                    }
                }
            }
            else
            {
                // Roots are tenants whose ParentTenantId matches no Id in the given set. This
                // includes tenants whose parent is absent from the set.
                var t = tenants.Where(t1 => !tenants.Any(t2 => t1.ParentTenantId == t2.Id));
                var theModels = t.Select(t =>
                {
                    // The ancestor ids from the path are the tenants scanned for inherited
                    // restrictions and values.
                    var parentIds = GetAncestorTenantsIdsByTenantPath(t.Path);
                    var pvs = props.Select(p =>
                        GetTenantPropValueBizModel(t.Id, parentIds, p, propValues.Where(v => v.TenantPropId == p.Id),
                            propRestrictions.Where(r => r.TenantPropId == p.Id))
                    );
                    return new TenantBizModel(t, pvs);
                });

                // When there are no roots, the empty list is returned.
                if (theModels.Any())
                {
                    models.AddRange(theModels);
                    foreach (var theModel in theModels)
                    {
                        models.AddRange(await GetTenantBizModelsAsync(tenants, props, propValues, propRestrictions, theModel));
                    }
                }
            }

            return models;
        }

        /// <summary>
        /// Resolves one property for one tenant by walking the global tenant and then parentIds in
        /// order. Example: the sequence is global, A, B, and A's restriction forbids editing. Then
        /// editingFromParent is false, allowSubTenantEditing is false, the values are A's, and the
        /// tenant's own values are ignored.
        /// </summary>
        private TenantPropValueBizModel GetTenantPropValueBizModel(
            string tenantId,
            IEnumerable<string> parentIds,
            TenantPropModel prop,
            IEnumerable<TenantPropValueModel> currentPropValues,
            IEnumerable<TenantPropRestrictionModel> currentPropRestrictions)
        {
            IEnumerable<string> defaultValues = null;
            var cpr = currentPropRestrictions.FirstOrDefault(r => r.TenantId == tenantId);
            // The tenant's own restriction decides what its sub-tenants may do, and a missing
            // restriction means allowed. Any ancestor lock found below overrides it.
            var allowSubTenantEditing = cpr == null || cpr.AllowSubTenantEditing;

            var allowSubTenantViewing = cpr == null || cpr.AllowSubTenantViewing;

            var editingFromParent = true;
            var viewingFromParent = true;

            // The global tenant has no ancestors to scan. Every other tenant is checked against
            // the global tenant first and then its path ancestors, so the earliest restricting
            // ancestor in this order wins.
            var tenantParentIdsExclude0 = Util.IsGlobalTenant(tenantId)
                ? Enumerable.Empty<string>()
                : new []{Consts.GlobalTenant.Id}.Concat(parentIds);

            if (!tenantParentIdsExclude0.IsNullOrEmpty())
            {
                var foundParentIds4Editing = false;
                var foundParentIds4Viewing = false;

                foreach (var parentId in tenantParentIdsExclude0)
                {
                    var parentRestriction =
                        currentPropRestrictions.FirstOrDefault(r => r.TenantId == parentId);
                    var parentAllowSubTenantEditing = parentRestriction == null || parentRestriction.AllowSubTenantEditing;
                    var parentAllowSubTenantViewing = parentRestriction == null || parentRestriction.AllowSubTenantViewing;

                    var parentPropValues = currentPropValues.Where(pv => pv.TenantId == parentId).Select(pv => pv.Value);
                    // Only the first ancestor that forbids editing counts. It fixes the values to
                    // its own and turns editing off for this tenant's sub-tenants.
                    if (!foundParentIds4Editing && !parentAllowSubTenantEditing)
                    {
                        allowSubTenantEditing = parentAllowSubTenantEditing;
                        editingFromParent = false;
                        foundParentIds4Editing = true;
                        defaultValues = parentPropValues;
                    }

                    if (!foundParentIds4Viewing && !parentAllowSubTenantViewing)
                    {
                        allowSubTenantViewing = parentAllowSubTenantViewing;
                        viewingFromParent = false;
                        foundParentIds4Viewing = true;
                    }

                    // Once both locks are found, later ancestors cannot change anything.
                    if (foundParentIds4Editing && foundParentIds4Viewing) break;

                    // Until an editing lock is found, each ancestor with values replaces the
                    // earlier defaults, so the last such ancestor in the sequence supplies them.
                    if (!foundParentIds4Editing && !parentPropValues.IsNullOrEmpty())
                    {
                        defaultValues = parentPropValues;
                    }
                }
            }

            // The tenant's own values apply only when no ancestor locked editing, and only if it
            // has any rows; otherwise the inherited defaults stay.
            if (editingFromParent)
            {
                var currentPropValue = currentPropValues.Where(pv => pv.TenantId == tenantId).Select(pv => pv.Value);
                if (currentPropValue.Any())
                {
                    defaultValues = currentPropValue;
                }
            }

            // A single-valued property gets at most the first value, or null if there is none. A
            // multivalued property gets the whole sequence, which may be null.
            return new TenantPropValueBizModel(prop, editingFromParent, allowSubTenantEditing, viewingFromParent,
                allowSubTenantViewing, prop.Multivalued ? defaultValues : (defaultValues.IsNullOrEmpty() ? null : new []{defaultValues.First()}));
        }

        /// <summary>
        /// Loads the values and restrictions of all tenants into memory once, then filters them for
        /// each property before resolving it for the one tenant.
        /// </summary>
        private async Task<IEnumerable<TenantPropValueBizModel>> GetTenantPropValueBizModelsAsync(string tenantId,
            IEnumerable<TenantPropModel> tenantProps)
        {
            var models = new List<TenantPropValueBizModel>();
            // AsNoTracking keeps these read-only rows out of the change tracker.
            var propValues = await DbContext.TenantPropValues.AsNoTracking().ToListAsync();
            var propRestrictions = await DbContext.TenantPropRestrictions.AsNoTracking().ToListAsync();
            var model = await DbContext.Tenants.FindAsync(tenantId);
            var parentIds = GetAncestorTenantsIdsByTenantPath(model.Path);
            foreach (var prop in tenantProps)
            {
                var bizModel = GetTenantPropValueBizModel(model.Id, parentIds, prop,
                    propValues.Where(pv => pv.TenantPropId == prop.Id),
                    propRestrictions.Where(r => r.TenantPropId == prop.Id));
                models.Add(bizModel);
            }

            return models;
        }

        public async Task<bool> TenantPropExistsAsync(string tenantPropId)
        {
            var exists = await DbContext.TenantProps.FindAsync(tenantPropId) != null;
            return exists;
        }

        public async Task<bool> TenantPropWithNameExistsAsync(string tenantPropName)
        {
            // The name match ignores case because both sides are upper-cased before comparing.
            var upperName = tenantPropName.ToUpper();
            var exists = await DbContext.TenantProps.AnyAsync(tp => tp.Name.ToUpper() == upperName);
            return exists;
        }

        /// <summary>
        /// Built-in props are not read from the database; they are appended after the stored ones
        /// only on request.
        /// </summary>
        public async Task<IEnumerable<TenantPropModel>> GetAllTenantPropsAsync(bool includeBuiltInProps = false)
        {
            var props = await DbContext.TenantProps.AsNoTracking().ToListAsync();
            var models = props;
            if (includeBuiltInProps)
            {
                models = models.Concat(Consts.BuiltInTenantProps).ToList();
            }
            return models;
        }

        public async Task<TenantPropModel> FindTenantPropAsync(string tenantPropId)
        {
            var tenantProps = await DbContext.TenantProps.FindAsync(tenantPropId);
            return tenantProps;
        }

        public async Task<TenantPropModel> AddTenantPropAsync(TenantPropInfoModel model)
        {
            // A null, empty or all-whitespace name gives null and saves nothing. A name that
            // matches an existing one regardless of case also gives null.
            var trimmedName = model.Name?.Trim();
            var upperName = trimmedName?.ToUpper();
            if (!string.IsNullOrEmpty(trimmedName))
            {
                // The trimmed name is stored, so comparing against its upper-cased form catches
                // duplicates that differ only in case or surrounding spaces.
                var existing = DbContext.TenantProps.Any(tp => tp.Name != null && tp.Name.ToUpper() == upperName);
                if (!existing)
                {
                    var tenantProp = new TenantPropModel(trimmedName, model.ValueType, model.Required, model.Multivalued,
                        model.Description?.Trim());
                    await DbContext.TenantProps.AddAsync(tenantProp);
                    await DbContext.SaveChangesAsync();
                    return tenantProp;
                }
            }

            return null;
        }

        public async Task<TenantPropModel> UpdateTenantPropAsync(string tenantPropId, TenantPropInfoModel model)
        {
            var prevTenantProps = DbContext.TenantProps.FirstOrDefault(cp => cp.Id == tenantPropId);
            // Turning a multivalued property into a single-valued one keeps the first row returned
            // for each tenant and removes the rest. Example: a tenant with three values keeps one,
            // and two are deleted.
            if (prevTenantProps.Multivalued && !model.Multivalued)
            {
                var tenantPropValues = await DbContext.TenantPropValues.Where(tpv => tpv.TenantPropId == tenantPropId).ToListAsync();
                var theTenantPropValues = tenantPropValues.GroupBy(tpv => tpv.TenantId).SelectMany(tpv => tpv.Skip(1)).ToList();
                if (theTenantPropValues.Any())
                {
                    DbContext.TenantPropValues.RemoveRange(theTenantPropValues);
                }
            }

            // The removals and these field changes are saved together by the single
            // SaveChangesAsync below.
            prevTenantProps.Name = model.Name?.Trim();
            prevTenantProps.Required = model.Required;
            prevTenantProps.Multivalued = model.Multivalued;
            prevTenantProps.ValueType = model.ValueType;
            prevTenantProps.Description = model.Description?.Trim();
            DbContext.TenantProps.Update(prevTenantProps);
            await DbContext.SaveChangesAsync();
            return prevTenantProps;
        }

        public async Task<TenantPropModel> DeleteTenantPropAsync(TenantPropModel model)
        {
            // The given instance is removed and saved, then returned to the caller.
            DbContext.TenantProps.Remove(model);
            await DbContext.SaveChangesAsync();
            return model;
        }

        public Task<IEnumerable<TenantPropValueModel>> GetTenantPropValuesAsync(string tenantId, string tenantPropId)
        {
            // AsEnumerable does not run the query. It runs only when the caller enumerates the
            // result, not inside Task.Run.
            return Task.Run(() =>
                DbContext.TenantPropValues.AsNoTracking().Where(tpv => tpv.TenantId == tenantId && tpv.TenantPropId == tenantPropId).AsEnumerable());
        }
    }
}
