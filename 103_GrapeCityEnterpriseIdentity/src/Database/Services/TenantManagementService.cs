/*
 * Reads tenants and their property values from the database context, and checks property values
 * submitted for a tenant. The read methods load tenant rows without change tracking, together with
 * property definitions, stored values and restrictions. They then build business models that pair
 * each tenant with its property values. The check method compares each submitted value with the
 * property definitions and with restrictions set on the tenant's ancestors. It splits the input
 * into normalized valid models and rejected models tagged with an error type. Path lookup and
 * child counting treat the global tenant as a special case.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using GrapeCity.Enterprise.Identity.Database.Interfaces;
using GrapeCity.Enterprise.Identity.Database.Models;
using GrapeCity.Enterprise.Identity.Extensions;
using GrapeCity.Enterprise.Identity.Services;
using GrapeCity.Enterprise.Identity.Models;
using GrapeCity.Enterprise.Identity.Utility;

namespace GrapeCity.Enterprise.Identity.Database.Services
{
    public partial class TenantManagementService :
        ModelManagementServiceBase<string, TenantModel, TenantBizModel>, ITenantManagementService
    {
        private IIdentityNotifyCenter? _identityNotifyCenter { get; }


        /// <summary>
        /// The context goes to the base class, and the members here reach it through DbContext.
        /// </summary>
        public TenantManagementService(ISDbContext dbContext, IIdentityNotifyCenter identityNotifyCenter)
            : base(dbContext)
        {
            _identityNotifyCenter = identityNotifyCenter;
        }

        public override Task<IEnumerable<TenantBizModel>> GetAllBizModelsAsync(
            Func<TenantModel, bool>? predicate = default)
        {
            // The predicate is a Func, not an expression, so Where filters in memory over every
            // tenant row. The sequence is returned without being materialized, so the database is
            // read when the caller enumerates it, not inside Task.Run.
            return Task.Run(() =>
            {
                if (predicate is not null)
                {
                    return DbContext.Tenants
                        .AsNoTracking()
                        .Where(predicate)
                        .Select(t => t.ToBizModel());
                }
                else
                {
                    return DbContext.Tenants
                        .AsNoTracking()
                        .Select(t => t.ToBizModel());
                }
            });
        }
        public async Task<IEnumerable<TenantBizModel>> GetAllBizModelWithPropsAsync(
            Func<TenantModel, bool>? predicate = default)
        {
            // With a predicate, the whole table is pulled and filtered in memory synchronously;
            // without one, it is read with ToListAsync.
            var tenants = predicate is null
                ? await DbContext.Tenants.AsNoTracking().ToListAsync()
                : DbContext.Tenants.AsNoTracking().Where(predicate).ToList();
            // Properties, values and restrictions are loaded for all tenants at once and passed
            // together with the tenant list.
            var tenantProps = await DbContext.TenantProps.AsNoTracking().ToListAsync();
            var tenantPropValues = await DbContext.TenantPropValues.AsNoTracking().ToListAsync();
            var propRestricts = await DbContext.TenantPropRestrictions.AsNoTracking().ToListAsync();

            return await GetTenantBizModelsAsync(
                tenants, tenantProps, tenantPropValues, propRestricts, null);
        }

        public override async Task<TenantBizModel?> FindBizModelAsync(string key)
        {
            // FindAsync returns a tracked entity, unlike the other reads here, and may return it
            // from the context without a query.
            var tenant = await DbContext.Tenants
                .FindAsync(key);

            if (tenant is not null)
            {
                var props = await DbContext.TenantProps
                    .AsNoTracking()
                    .ToListAsync();
                var propValues = await GetTenantPropValueBizModelsAsync(key, props);

                return new TenantBizModel(tenant, propValues);
            }

            return null;
        }
               
        private async Task<string?> GetTenantPathAsync(string tenantId)
        {
            // The global tenant has an empty path. For any other id the result is null when no
            // tenant matches or its Path is null.
            if (Util.IsGlobalTenant(tenantId)) return string.Empty;
            else
            {
                var tenant = await DbContext.Tenants.FindAsync(tenantId);
                return tenant?.Path;
            }
        }

        /// <summary>
        /// Counts direct children only. Top-level tenants have a null or empty parent, and the
        /// global tenant is one of them, so with a global tenant and 3 top-level tenants, 4 rows
        /// match and 3 is returned.
        /// </summary>
        private int GetSubTenantsCount(string tenantId)
        {
            if (!Util.IsGlobalTenant(tenantId))
            {
                return DbContext.Tenants
                    .AsNoTracking()
                    .Where(t => t.ParentTenantId == tenantId)
                    .Count();
            }
            else
            {
                // subtract the global tenant
                return DbContext.Tenants
                    .AsNoTracking()
                    .Where(t => t.ParentTenantId == null || t.ParentTenantId == string.Empty)
                    .Count() - 1;
            }
        }

        private async Task<TenantBizModel> GetTenantInfoAsync(TenantModel tenant)
        {
            var props = await DbContext.TenantProps
                .AsNoTracking()
                .ToListAsync();
            var propValues = await DbContext.TenantPropValues
                .AsNoTracking()
                .ToListAsync();
            var propRestricts = await DbContext.TenantPropRestrictions
                .AsNoTracking()
                .ToListAsync();
            // Path is assumed non-null here.
            var parentIds = GetAncestorTenantsIdsByTenantPath(tenant.Path!);
            // For each property definition, picks the stored value rows whose Id equals the
            // property Id and the restrictions on that property, then builds one value model per
            // property.
            var propValueBizModels = props.Select(p =>
                GetTenantPropValueBizModel(
                    tenant.Id, parentIds, p,
                    propValues.Where(v => v.Id == p.Id),
                    propRestricts.Where(r => r.TenantPropId == p.Id)));

            return new TenantBizModel(tenant, propValueBizModels);
        }

        /// <summary>
        /// Works on the submitted objects directly: Values, Editable and Viewable are changed on
        /// the caller's instances, including ones that end up rejected.
        /// </summary>
        private List<TenantPropValueBizModel> CorrectTenantPropValueModels(
            TenantModel tenant,
            IEnumerable<TenantPropValueBizModel> tenantPropValueModels,
            out List<InvalidTenantPropValueModel> invalidModels)
        {
            var validModels = new List<TenantPropValueBizModel>();
            invalidModels = new List<InvalidTenantPropValueModel>();

            // All definitions and restrictions are read once per call, synchronously, and reused
            // for every submitted model.
            var all_props = DbContext.TenantProps
                .AsNoTracking()
                .ToList();
            var all_restricts = DbContext.TenantPropRestrictions
                .AsNoTracking()
                .ToList();

            foreach (var model in tenantPropValueModels)
            {
                var prop = all_props.FirstOrDefault(p => p.Id == model.Id);
                if (prop is null)
                {
                    invalidModels.Add(new InvalidTenantPropValueModel()
                    {
                        ErrorType = InvalidTenantPropValueErrorType.TenantPropDoesNotExist,
                        Model = model
                    });
                    continue;
                }

                // Stays true for the global tenant, which skips every restriction check.
                bool editable = true, viewable = true;
                if (!Util.IsGlobalTenant(tenant.Id!))
                {
                    List<string> ancestorIds;
                    // When the parent is the global tenant, only the global tenant's restrictions
                    // apply. Otherwise the ancestors are resolved from the tenant path.
                    if (!Util.IsGlobalTenant(tenant.ParentTenantId))
                    {
                        ancestorIds = GetAncestorTenantsByPath(tenant.Path!)
                            .Select(t => t.Id!)
                            .ToList();
                    }
                    else
                    {
                        ancestorIds = new List<string>() { Consts.GlobalTenant.Id };
                    }
                    // Restrictions that any ancestor set on this property. The query is lazy and
                    // runs again for each Any below.
                    var match_restricts = all_restricts.Where(r =>
                        ancestorIds.Contains(r.TenantId) && r.TenantPropId == model.Id);

                    // If any ancestor forbids editing, the model is rejected when it still allows
                    // sub-tenant editing or carries values. Otherwise its values are cleared and
                    // it becomes read-only. For example, Values ["a"] under such a restriction
                    // gives SubTenantEditingIsForbidden.
                    if (match_restricts.Any(r => !r.AllowSubTenantEditing))
                    {
                        if (model.AllowSubTenantEditing || !model.Values.IsNullOrEmpty())
                        {
                            invalidModels.Add(new InvalidTenantPropValueModel()
                            {
                                ErrorType = InvalidTenantPropValueErrorType.SubTenantEditingIsForbidden,
                                Model = model
                            });
                            continue;
                        }
                        else
                        {
                            editable = false;
                            model.Values = null;
                        }
                    }

                    // Viewing is checked the same way, except that values play no part, so a model
                    // cleared just above can still be rejected here.
                    if (match_restricts.Any(r => !r.AllowSubTenantViewing))
                    {
                        if (model.AllowSubTenantViewing)
                        {
                            invalidModels.Add(new InvalidTenantPropValueModel()
                            {
                                ErrorType = InvalidTenantPropValueErrorType.SubTenantViewingIsForbidden,
                                Model = model
                            });
                            continue;
                        }
                        else
                        {
                            viewable = false;
                        }
                    }
                }

                // Normalization and the required check apply only to editable values. A read-only
                // model passes with null Values, even for a required property.
                if (editable)
                {
                    if (prop.Multivalued)
                    {
                        // Null and empty strings are dropped, and an empty result becomes null:
                        // ["", "a", null, "b"] gives ["a", "b"], and [""] gives null.
                        var values = (model.Values ?? new List<string>()).Where(v => !string.IsNullOrEmpty(v)).ToList();
                        model.Values = values.Any() ? values : null;
                    }
                    else
                    {
                        // Only the first non-empty value is kept: ["", "x", "y"] gives ["x"].
                        var value = (model.Values ?? new List<string>()).FirstOrDefault(v => !string.IsNullOrEmpty(v));
                        model.Values = value is not null ? new List<string>() { value } : null;
                    }

                    // A required property left with null Values after normalization is rejected.
                    if (prop.Required && model.Values is null)
                    {
                        invalidModels.Add(new InvalidTenantPropValueModel()
                        {
                            ErrorType = InvalidTenantPropValueErrorType.MissingRequiredTenantPropValue,
                            Model = model
                        });
                        continue;
                    }
                }

                // The flags are written onto the same instance that goes into the valid list.
                model.Editable = editable;
                model.Viewable = viewable;
                validModels.Add(model);
            }

            return validModels;
        }
    }
}
