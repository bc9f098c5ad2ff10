/*
 * Stores and queries externally authenticated users, their attribute rows, and their role and
 * organization memberships through an Entity Framework Core context. Provider names are matched
 * without regard to case by upper-casing both sides, while user ids are compared exactly. The
 * methods that return biz models load ExternalAttrs eagerly before converting each entity with
 * ToBizModel. The two search methods filter, sort, count and page in memory. The role and
 * organization sync methods compare the stored rows with the incoming list and save only when
 * something changed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GrapeCity.Enterprise.Identity.Database.Interfaces;
using GrapeCity.Enterprise.Identity.Database.Models;
using GrapeCity.Enterprise.Identity.Extensions;
using GrapeCity.Enterprise.Identity.Models;
using Microsoft.EntityFrameworkCore;
using GrapeCity.Enterprise.Identity.Utility;
using GrapeCity.Enterprise.Identity.Services;

namespace GrapeCity.Enterprise.Identity.Database.Services
{
    public class ExternalUserManagementService : ModelManagementServiceBase<string, ExternalUserModel, ExternalUserBizModel>, IExternalUserManagementService
    {
        /// <summary>
        /// The context goes to the base class, which exposes it as the DbContext property that
        /// every method here reads and writes through.
        /// </summary>
        public ExternalUserManagementService(ISDbContext dbContext) : base(dbContext)
        {
        }

        /// <summary>
        /// The predicate is a delegate, not an expression, so when one is given, every row with its
        /// attributes is loaded and filtered in memory. The resulting sequence is returned
        /// unevaluated, so the query runs when the caller enumerates it.
        /// </summary>
        public override async Task<IEnumerable<ExternalUserBizModel>> GetAllBizModelsAsync(Func<ExternalUserModel, bool> predicate = null)
        {
            if (predicate is null)
            {
                // Without a predicate, the list is built with ToListAsync before it is returned.
                return await DbContext.ExternalUsers.AsNoTracking().Include(u => u.ExternalAttrs).Select(u => u.ToBizModel()).ToListAsync();
            }
            else
            {
                return DbContext.ExternalUsers.AsNoTracking().Include(u => u.ExternalAttrs).Where(predicate).Select((u) =>
                {
                    return u.ToBizModel();
                });
            }
        }

        public override async Task<ExternalUserBizModel> FindBizModelAsync(string key)
        {
            // Unlike GetAllBizModelsAsync, this query is tracked. It yields null when no row has
            // the given Id.
            var model = await DbContext.ExternalUsers.Include(u => u.ExternalAttrs).FirstOrDefaultAsync(u => u.Id == key);
            return model?.ToBizModel();
        }

        public async Task<ExternalUserModel> FindByProviderAndIdAsync(string providerName, string userId)
        {
            // A null or empty provider or user id returns null without touching the database.
            if (string.IsNullOrEmpty(providerName) || string.IsNullOrEmpty(userId))
            {
                return null;
            }

            // Rows with no provider are excluded, and the provider comparison ignores case, so
            // "Google" matches a stored "GOOGLE". The entity comes back tracked and without
            // ExternalAttrs loaded.
            var model = await DbContext.ExternalUsers.FirstOrDefaultAsync(u => u.ExternalProvider != null && u.ExternalProvider.ToUpper() == providerName.ToUpper() && u.ExternalUserId == userId);
            return model;
        }

        public async Task<ExternalUserBizModel> FindBizModelByProviderAndIdAsync(string providerName, string userId)
        {
            if (string.IsNullOrEmpty(providerName) || string.IsNullOrEmpty(userId))
            {
                return null;
            }

            // The match is the same as in FindByProviderAndIdAsync, but ExternalAttrs is loaded so
            // that ToBizModel has the attributes to convert.
            var model = await DbContext.ExternalUsers.Include(eu => eu.ExternalAttrs).FirstOrDefaultAsync(u => u.ExternalProvider != null && u.ExternalProvider.ToUpper() == providerName.ToUpper() && u.ExternalUserId == userId);
            return model?.ToBizModel();
        }

        public async Task<IEnumerable<ExternalUserModel>> GetUsersByProviderNameAsync(string providerName)
        {
            // A missing provider name yields an empty sequence instead of a query.
            if (string.IsNullOrEmpty(providerName))
            {
                return Enumerable.Empty<ExternalUserModel>();
            }

            var users = await DbContext.ExternalUsers.Where(u => u.ExternalProvider != null && u.ExternalProvider.ToUpper() == providerName.ToUpper()).ToListAsync();
            return users;
        }

        public async Task<IEnumerable<ExternalUserBizModel>> GetBizModelUsersByProviderNameAsync(string providerName)
        {
            if (string.IsNullOrEmpty(providerName))
            {
                return Enumerable.Empty<ExternalUserBizModel>();
            }

            var users = await DbContext.ExternalUsers.Include(u => u.ExternalAttrs)
                .Where(u => u.ExternalProvider != null && u.ExternalProvider.ToUpper() == providerName.ToUpper())
                .Select(u => u.ToBizModel())
                .ToListAsync();
            return users;
        }

        /// <summary>
        /// Task.Run wraps work that is entirely synchronous. Every row, or every row the predicate
        /// accepts, is enumerated in memory, and the text filter, ordering and paging run over that
        /// sequence.
        /// </summary>
        public override Task<ModelSearchResponse<ExternalUserModel>> SearchAsync(SearchModel search, Func<ExternalUserModel, bool> predicate = null)
        {
            return Task.Run(() =>
            {
                var items = predicate is null ? DbContext.ExternalUsers.AsEnumerable() : DbContext.ExternalUsers.Where(predicate);
                if (!string.IsNullOrEmpty(search.SearchText))
                {
                    var upperSearchText = search.SearchText.ToUpper();
                    // Search text matches as a substring of the user id, user name or provider,
                    // ignoring case. A null user name or provider counts as no match.
                    items = items.Where(u => u.ExternalUserId.ToUpper().Contains(upperSearchText) ||
                    (u.ExternalUserName?.ToUpper().Contains(upperSearchText) ?? false) ||
                    (u.ExternalProvider?.ToUpper().Contains(upperSearchText) ?? false));
                }
                //order
                if (!string.IsNullOrEmpty(search.OrderBy))
                {
                    // The getter is built from the property name in OrderBy. If it comes back
                    // null, the items stay unsorted. Any OrderType other than ASC sorts in
                    // descending order.
                    var orderByPropertyFunc = FunctionBuilderService.BuildGetPropertyFunc<ExternalUserModel>(search.OrderBy);
                    if (orderByPropertyFunc != null)
                    {
                        items = search.OrderType == OrderType.ASC ? items.OrderBy(orderByPropertyFunc) : items.OrderByDescending(orderByPropertyFunc);
                    }
                }
                // The total is counted after filtering and before paging, so it reports every
                // match. For example, with 45 matches, PageSize 20 and PageNumber 3, the Skip of
                // 40 leaves 5 items, and total is still 45.
                var total = items.Count();

                // Paging applies only when Paging is true and both PageNumber and PageSize are
                // positive. A null value fails the > 0 test, so in that case all filtered items
                // are returned.
                if (search.Paging.HasValue && search.Paging.Value)
                {
                    if (search.PageNumber > 0 && search.PageSize > 0)
                    {
                        items = items.Skip((search.PageNumber.Value - 1) * search.PageSize.Value).Take(search.PageSize.Value);
                    }
                }
                return new ModelSearchResponse<ExternalUserModel>(search, total, items.ToList());
            });
        }

        public override Task<ModelSearchResponse<ExternalUserBizModel>> SearchBizModelsAsync(SearchModel search, Func<ExternalUserModel, bool> predicate = null)
        {
            return Task.Run(() =>
            {
                // This is the same pipeline as SearchAsync, except that attributes are loaded so
                // the page can be converted to biz models.
                var items = predicate != null ? DbContext.ExternalUsers.Include(eu => eu.ExternalAttrs).Where(predicate) : DbContext.ExternalUsers.Include(eu => eu.ExternalAttrs).AsEnumerable();
                if (!string.IsNullOrEmpty(search.SearchText))
                {
                    //search
                    var upperSearchText = search.SearchText.ToUpper();
                    items = items.Where(u => u.ExternalUserId.ToUpper().Contains(upperSearchText) ||
                    (u.ExternalUserName?.ToUpper().Contains(upperSearchText) ?? false) ||
                    (u.ExternalProvider?.ToUpper().Contains(upperSearchText) ?? false));
                }
                //order
                if (!string.IsNullOrEmpty(search.OrderBy))
                {
                    var orderByPropertyFunc = FunctionBuilderService.BuildGetPropertyFunc<ExternalUserModel>(search.OrderBy);
                    if (orderByPropertyFunc != null)
                    {
                        items = search.OrderType == OrderType.ASC ? items.OrderBy(orderByPropertyFunc) : items.OrderByDescending(orderByPropertyFunc);
                    }
                }
                var total = items.Count();
                //pagination
                if (search.Paging.HasValue && search.Paging.Value)
                {
                    if (search.PageNumber > 0 && search.PageSize > 0)
                    {
                        items = items.Skip((search.PageNumber.Value - 1) * search.PageSize.Value).Take(search.PageSize.Value);
                    }
                }

                // Only the items on the requested page are converted with ToBizModel.
                return new ModelSearchResponse<ExternalUserBizModel>(search, total, items.Select(u => u.ToBizModel()).ToList());
            });
        }

        public override async Task AddAsync(ExternalUserModel model)
        {
            await DbContext.ExternalUsers.AddAsync(model);
            // The user and its attributes are both queued, and a single SaveChangesAsync commits
            // them together.
            await DbContext.ExternalUserAttributes.AddRangeAsync(model.ExternalAttrs);
            await DbContext.SaveChangesAsync();
        }

        public override async Task AddRangeAsync(IEnumerable<ExternalUserModel> models)
        {
            // A null or empty collection returns without saving.
            if (models.IsNullOrEmpty())
            {
                return;
            }
            await DbContext.ExternalUsers.AddRangeAsync(models);
            // SelectMany gathers the attribute rows of every incoming user into one batch.
            await DbContext.ExternalUserAttributes.AddRangeAsync(models.SelectMany(m => m.ExternalAttrs));
            await DbContext.SaveChangesAsync();
        }

        /// <summary>
        /// A role containing '$' is scoped to an organization by the prefix "path$". A role without
        /// '$' applies in every organization.
        /// </summary>
        public async Task<IEnumerable<string>> GetExternalUserRolesAsync(string userId, string providerName, string organizationId)
        {
            TenantModel organization;            
            if (Util.IsGlobalTenant(organizationId))
            {
                organization = Consts.GlobalTenant;
            }
            else
            {
                // An unknown organization id makes FindAsync return null, and the method then
                // returns no roles.
                organization = await DbContext.Tenants.FindAsync(organizationId);
            }
            if (organization == null)
            {
                return Enumerable.Empty<string>();
            }
            // The incoming provider is trimmed and upper-cased, and the stored provider is
            // upper-cased, for the comparison.
            var upperProvider = providerName.Trim().ToUpper();
            var roles = await DbContext.ExternalUserRoles.AsNoTracking().Where(r => r.ExternalUserId == userId && r.ExternalUserProvider.ToUpper() == upperProvider).Select(r => r.ExternalUserRole).ToListAsync();

            if (!roles.Any())
            {
                return Enumerable.Empty<string>();
            }
            if (Util.IsGlobalTenant(organizationId)) {
                // For the global tenant, only roles with no organization scope are returned.
                return roles.Where(r => !r.Contains('$'));
            }
            var prefix = organization.Path + "$";
            // Example: for Path "sales" the prefix is "sales$". Then "Sales$editor" and "viewer"
            // are kept, and "hr$editor" is dropped. The prefix check ignores case.
            return roles.Where(r => !r.Contains('$') || r.StartsWith(prefix, StringComparison.OrdinalIgnoreCase));
        }

        public async Task<IEnumerable<TenantBizModel>> GetExternalUserOrganizationsAsync(string userId, string providerName)
        {
            var upperProvider = providerName.Trim().ToUpper();
            // Organization names are upper-cased in the query, so the tenant match below can
            // compare upper-cased paths.
            var extOrgs = await DbContext.ExternalUserOrganizations.AsNoTracking().Where(o => o.ExternalUserId == userId && o.ExternalUserProvider.ToUpper() == upperProvider).Select(o => o.ExternalUserOrganization.ToUpper()).ToListAsync();
            // Tenants with no Path are skipped. The query is returned unevaluated and runs when
            // the caller enumerates it.
            return DbContext.Tenants.AsNoTracking().Where(t => t.Path != null && extOrgs.Contains(t.Path.ToUpper())).Select(t => t.ToBizModel());
        }

        /// <summary>
        /// The roles argument is the complete desired set, and rows not in it are removed. Example:
        /// stored {Admin, Viewer} and incoming {admin, Editor} add Editor and delete Viewer. Admin
        /// is kept with its stored casing because the comparisons ignore case.
        /// </summary>
        public async Task AddOrUpdateExternalUserRolesAsync(string userId, string providerName, IEnumerable<string> roles)
        {
            var upperProvider = providerName.ToUpper();
            var existRoles = await DbContext.ExternalUserRoles.Where(r => r.ExternalUserId == userId && r.ExternalUserProvider.ToUpper() == upperProvider).ToListAsync();
            // This query is lazy, so it runs once for Any and again for AddRangeAsync. Each
            // occurrence of a new role in the input becomes its own row.
            var added = from r1 in roles
                        where !existRoles.Any(r2 => r2.ExternalUserRole.ToUpper() == r1.ToUpper())
                        select new ExternalUserRoleModel { ExternalUserId = userId, ExternalUserProvider = providerName, ExternalUserRole = r1 };
            var upperRoles = roles.Select(r => r.ToUpper());
            var deleted = existRoles.Where(r => !upperRoles.Contains(r.ExternalUserRole.ToUpper()));
            // The flag lets a call that changes nothing skip SaveChangesAsync.
            var changed = false;
            if (added.Any())
            {
                await DbContext.ExternalUserRoles.AddRangeAsync(added);
                changed = true;
            }
            if (deleted.Any())
            {
                DbContext.ExternalUserRoles.RemoveRange(deleted);
                changed = true;
            }
            if (changed)
            {
                await DbContext.SaveChangesAsync();
            }
        }

        /// <summary>
        /// This mirrors AddOrUpdateExternalUserRolesAsync for organization names. The list replaces
        /// the stored memberships, and entries are matched without regard to case.
        /// </summary>
        public async Task AddOrUpdateExternalUserOrganizationsAsync(string userId, string providerName, IEnumerable<string> organizations)
        {
            var upperProvider = providerName.ToUpper();
            var existOrgs = await DbContext.ExternalUserOrganizations.Where(o => o.ExternalUserId == userId && o.ExternalUserProvider.ToUpper() == upperProvider).ToListAsync();
            var added = from o1 in organizations
                        where !existOrgs.Any(o2 => o2.ExternalUserOrganization.ToUpper() == o1.ToUpper())
                        select new ExternalUserOrganizationModel { ExternalUserId = userId, ExternalUserProvider = providerName, ExternalUserOrganization = o1 };
            var upperOrgs = organizations.Select(o => o.ToUpper());
            var deleted = existOrgs.Where(o => !upperOrgs.Contains(o.ExternalUserOrganization.ToUpper()));
            var changed = false;
            if (added.Any())
            {
                await DbContext.ExternalUserOrganizations.AddRangeAsync(added);
                changed = true;
            }
            if (deleted.Any())
            {
                DbContext.ExternalUserOrganizations.RemoveRange(deleted);
                changed = true;
            }
            if (changed)
            {
                await DbContext.SaveChangesAsync();
            }
        }

        /// <summary>
        /// The global tenant counts as containing every user, and an unknown organization id
        /// contains none. Otherwise, membership means a stored row whose provider and organization
        /// name equal the tenant's Path, ignoring case.
        /// </summary>
        public async Task<bool> IsExternalUserInOrganizationAsync(string userId, string providerName, string organizationId)
        {
            if (Util.IsGlobalTenant(organizationId))
            {
                return true;
            }
            var organization = await DbContext.Tenants.FindAsync(organizationId);
            if (organization == null)
            {
                return false;
            }
            var upperProvider = providerName.ToUpper();
            var upperPath = organization.Path.ToUpper();
            var inOrganization = await DbContext.ExternalUserOrganizations.AnyAsync(o => o.ExternalUserId == userId && o.ExternalUserProvider.ToUpper() == upperProvider && o.ExternalUserOrganization.ToUpper() == upperPath);
            return inOrganization;
        }
    }
}
