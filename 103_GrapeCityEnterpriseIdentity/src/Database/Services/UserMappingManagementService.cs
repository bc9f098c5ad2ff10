/*
 * Links accounts from external identity providers to internal users through mapping rows whose
 * ExternalUserId holds the external account's row Id. Read methods combine a mapping, its external
 * account and its internal user into UserMappingDetail objects. Write methods create links for one
 * provider by e-mail, by mobile number or from a supplied username list, and delete links for a
 * provider. Every method works through the DbContext from the base class, and each write path
 * calls SaveChangesAsync at most once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using GrapeCity.Enterprise.Identity.Database;
using GrapeCity.Enterprise.Identity.Database.Models;
using GrapeCity.Enterprise.Identity.Database.Interfaces;

namespace GrapeCity.Enterprise.Identity.Database.Services
{
    /// <summary>
    /// The string key is the external account's row Id, which is what FindBizModelAsync matches
    /// against ExternalUserId.
    /// </summary>
    public class UserMappingManagementService : ModelManagementServiceBase<string, UserMappingModel, UserMappingDetail>, IUserMappingManagementService
    {
        public UserMappingManagementService(ISDbContext dbContext) : base(dbContext)
        {
        }

        /// <summary>
        /// The predicate is a Func, not an expression, so the database returns every mapping with
        /// both navigations and the filtering happens in memory. The returned sequence is deferred,
        /// so the query runs when the caller enumerates it, not inside Task.Run.
        /// </summary>
        public override Task<IEnumerable<UserMappingDetail>> GetAllBizModelsAsync(Func<UserMappingModel, bool> predicate = null)
        {
            return Task.Run(() =>
            {
                var query = DbContext.UserMappings
                    .AsNoTracking()
                    .Include(u => u.ExternalUser)
                    .Include(u => u.InnerUser)
                    ;

                if (predicate != null)
                {
                    return query
                       .Where(predicate)
                       .Select(u=>u.ToBizModel())
                       ;
                }

                return query
                   .Select(u=>u.ToBizModel())
                   .AsEnumerable()
                   ;
            });
        }

        public override Task<UserMappingDetail> FindBizModelAsync(string key)
        {
            // Unlike GetAllBizModelsAsync, this query is tracked. It returns null when no mapping
            // has this external Id.
            return Task.Run(() => DbContext.UserMappings.Include(u => u.ExternalUser).Include(u => u.InnerUser).FirstOrDefault(u => u.ExternalUserId == key)?.ToBizModel());
        }

        /// <summary>
        /// Returns null when there is no mapping, or when the mapping's InnerUserId is null or
        /// blank. Otherwise it returns whatever Users.FindAsync gives for that Id, which can also
        /// be null.
        /// </summary>
        public async Task<UserModel> GetMappedUserAsync(string externalUserId)
        {
            var userMapping = await DbContext.UserMappings.FindAsync(externalUserId);
            if (userMapping == null || string.IsNullOrWhiteSpace(userMapping.InnerUserId))
            {
                return null;
            }

            var user = await DbContext.Users.FindAsync(userMapping.InnerUserId);

            return user;
        }

        public Task<IEnumerable<UserModel>> FindAllAsync(Func<UserMappingModel, bool> filter)
        {
            // The filter runs in memory over all mappings. The result is one inner user per
            // matching mapping, and it is evaluated lazily.
            return Task.Run(() => DbContext.UserMappings.Include(m => m.InnerUser).Where(filter).Select(m => m.InnerUser));
        }

        public Task<IEnumerable<UserMappingDetail>> FindUserMappingsAsync(string providerName)
        {
            // A null or empty provider name gives an empty result without touching the database.
            if (String.IsNullOrEmpty(providerName))
            {
                return Task.FromResult(Enumerable.Empty<UserMappingDetail>());
            }

            // Provider names are compared without regard to case because both sides are
            // upper-cased. ToList loads the accounts before they are passed on.
            var query = DbContext.ExternalUsers.AsNoTracking().Where(u => u.ExternalProvider.ToUpper() == providerName.ToUpper());

            return FindUserMappingsAsync(query.ToList());
        }

        /// <summary>
        /// Produces one detail per supplied external account, in input order. Accounts with no
        /// mapping, or whose mapped user no longer exists in Users, get null InnerUserId and
        /// InnerUserName.
        /// </summary>
        public Task<IEnumerable<UserMappingDetail>> FindUserMappingsAsync(IEnumerable<ExternalUserModel> externalUsers)
        {
            return Task.Run(() =>
            {
                var externalUserIds = externalUsers.Select(eu => eu.Id).ToList();
                // existMappings is never materialized, so each FirstOrDefault below sends its own
                // database query, which makes two per account.
                var existMappings = DbContext.UserMappings.AsNoTracking()
                    .Where(um => externalUserIds.Contains(um.ExternalUserId))
                    .Join(DbContext.Users,
                        um => um.InnerUserId,
                        u => u.Id,
                        (um, u) => new {um.ExternalUserId, InnerUserId = u.Id, InnerUserName = u.Username});

                var result = externalUsers
                    .Select(eu => new UserMappingDetail
                    {
                        Id = eu.Id,
                        ExternalUserId = eu.ExternalUserId,
                        ExternalUserName = eu.ExternalUserName,
                        ExternalUserEmail = eu.ExternalUserEmail,
                        ExternalUserMobile = eu.ExternalUserMobile,
                        InnerUserId = existMappings.FirstOrDefault(em => em.ExternalUserId == eu.Id)?.InnerUserId,
                        InnerUserName = existMappings.FirstOrDefault(em => em.ExternalUserId == eu.Id)?.InnerUserName
                    });
                return result;
            });
        }

        public Task<IEnumerable<UserMappingDetail>> FindUserMappingsAsync(Func<UserMappingModel, bool> filter)
        {
            return Task.Run(() =>
            {
                // The filter runs in memory. Id is the external account's row Id, so these details
                // line up with those from the overload above.
                var userMappings = DbContext.UserMappings.AsNoTracking().Include(m => m.InnerUser)
                    .Include(m => m.ExternalUser)
                    .Where(filter)
                    .Select(m => new UserMappingDetail
                    {
                        Id = m.ExternalUser.Id,
                        ExternalUserId = m.ExternalUser.ExternalUserId,
                        ExternalUserName = m.ExternalUser.ExternalUserName,
                        ExternalUserEmail = m.ExternalUser.ExternalUserEmail,
                        ExternalUserMobile = m.ExternalUser.ExternalUserMobile,
                        InnerUserId = m.InnerUserId,
                        InnerUserName = m.InnerUser.Username
                    });
                return userMappings;
            });
        }

        /// <summary>
        /// Pairs each of the provider's accounts that has an e-mail with every internal user whose
        /// e-mail matches it without regard to case. One account can therefore yield several
        /// candidate rows.
        /// </summary>
        private async Task MappingUsersByEmail(string providerName)
        {
            var userMappings = DbContext.ExternalUsers.Where(eu => eu.ExternalProvider.ToUpper() == providerName.ToUpper() && null != eu.ExternalUserEmail)
                .Join(DbContext.Users, eu => eu.ExternalUserEmail.ToUpper(), u => u.Email.ToUpper(), (eu, u) => new UserMappingModel {ExternalUserId = eu.Id, InnerUserId = u.Id });

            if (userMappings.Any())
            {
                // An external account that already has a link keeps it. Matching by e-mail only
                // fills in accounts that have no link yet and never moves an existing one.
                // An account with several candidate users is left without a link.
                var notExistingUserMappings = userMappings.Where(um => !DbContext.UserMappings.Any(um2 => um2.ExternalUserId == um.ExternalUserId))
                    .AsEnumerable().GroupBy(um => um.ExternalUserId).Where(g => g.Count() == 1).Select(g => g.First()).ToList();

                // Nothing is saved when no new link remains.
                if (notExistingUserMappings.Any())
                {
                    await DbContext.UserMappings.AddRangeAsync(notExistingUserMappings);
                    await DbContext.SaveChangesAsync();
                }
            }
        }

        private async Task MappingUsersByMobile(string providerName)
        {
            // Unlike e-mail, mobile numbers must match exactly, with no case folding or
            // normalising.
            var userMappings = DbContext.ExternalUsers.Where(eu => eu.ExternalProvider.ToUpper() == providerName.ToUpper() && null != eu.ExternalUserMobile)
                .Join(DbContext.Users, eu => eu.ExternalUserMobile, u => u.Mobile, (eu, u) => new UserMappingModel { ExternalUserId = eu.Id, InnerUserId = u.Id });

            if (userMappings.Any())
            {
                // As with e-mail, an account with several candidate users is left without a link.
                var notExistingUserMappings = userMappings.Where(um => !DbContext.UserMappings.Any(um2 => um2.ExternalUserId == um.ExternalUserId))
                    .AsEnumerable().GroupBy(um => um.ExternalUserId).Where(g => g.Count() == 1).Select(g => g.First()).ToList();

                if (notExistingUserMappings.Any())
                {
                    await DbContext.UserMappings.AddRangeAsync(notExistingUserMappings);
                    await DbContext.SaveChangesAsync();
                }
            }
        }

        private async Task ManualMappingUsers(string providerName, IEnumerable<ManualMappingUserModel> userMappingModels)
        {
            // All users are loaded into memory and joined on username, ignoring case, with the
            // requested InnerUserName. Only pairs whose ExternalUserId is an account of this
            // provider are kept, and each candidate costs one query.
            var userMappings = DbContext.Users.AsEnumerable().Join(userMappingModels, u => u.Username.ToUpper(), um => um.InnerUserName.ToUpper(), (u, um) => new UserMappingModel
            {
                ExternalUserId = um.ExternalUserId,
                InnerUserId = u.Id
            })
                .Where(um => DbContext.ExternalUsers.Any(eu => eu.ExternalProvider.ToUpper() == providerName.ToUpper() && eu.Id == um.ExternalUserId)).ToList();

            var bAnyChanged = false;

            if (userMappings.Any())
            {
                // A link already pointing at the same user is neither updated nor added. For
                // example, existing a1→u3 with a request for a1→u7 is updated, while a repeated
                // request for a1→u3 changes nothing.
                var needUpdatedUserMappings = userMappings.Where(um => DbContext.UserMappings.Any(um2 => um2.ExternalUserId == um.ExternalUserId && um2.InnerUserId != um.InnerUserId));

                if (needUpdatedUserMappings.Any())
                {
                    bAnyChanged = true;
                    DbContext.UserMappings.UpdateRange(needUpdatedUserMappings);
                }

                // Evaluated before SaveChangesAsync, so the pending updates do not affect this
                // check against the database.
                var needAddedUserMappings = userMappings.Where(um => !DbContext.UserMappings.Any(um2 => um2.ExternalUserId == um.ExternalUserId));

                if (needAddedUserMappings.Any())
                {
                    bAnyChanged = true;
                    await DbContext.UserMappings.AddRangeAsync(needAddedUserMappings);
                }

                // One SaveChangesAsync commits updates and additions together.
                if (bAnyChanged)
                {
                    await DbContext.SaveChangesAsync();
                }

            }
        }

        public async Task MappingUsersAsync(MappingUserModel model)
        {
            // A mode other than these three does nothing.
            switch (model.MappingMode)
            {
                case UserMappingMode.Manual:
                    await ManualMappingUsers(model.ProviderName, model.UserMappings);
                    break;
                case UserMappingMode.MappingByEmail:
                    await MappingUsersByEmail(model.ProviderName);
                    break;
                case UserMappingMode.MappingByMobile:
                    await MappingUsersByMobile(model.ProviderName);
                    break;
            }
        }

        public async Task DeleteUserMappingsAsync(DeleteUserMappingsBizModel model)
        {
            // Only links of accounts that belong to this provider, matched without regard to case,
            // and whose row Id is in ExternalUserIds are removed. Ids of other providers' accounts
            // are ignored.
            var toBeDeletedUserMappings = DbContext.ExternalUsers.Where(eu => eu.ExternalProvider.ToUpper() == model.ProviderName.ToUpper() && model.ExternalUserIds.Contains(eu.Id))
                .Join(DbContext.UserMappings, eu => eu.Id, um => um.ExternalUserId, (eu, um) => um);

            if (toBeDeletedUserMappings.Any())
            {
                DbContext.UserMappings.RemoveRange(toBeDeletedUserMappings);

                await DbContext.SaveChangesAsync();
            }
        }
    }
}
