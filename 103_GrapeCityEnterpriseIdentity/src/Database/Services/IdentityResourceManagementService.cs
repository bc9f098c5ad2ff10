/*
 * Stores identity resources with their user-claim rows, keyed by name. Reads include the claims so
 * each business model carries them, and adds write the resources and their claims together in one
 * save.
 */
using GrapeCity.Enterprise.Identity.Database.Interfaces;
using GrapeCity.Enterprise.Identity.Database.Models;
using GrapeCity.Enterprise.Identity.Extensions;
using Microsoft.EntityFrameworkCore;
using System.Diagnostics.CodeAnalysis;


namespace GrapeCity.Enterprise.Identity.Database.Services
{
    public class IdentityResourceManagementService
        : ModelManagementServiceBase<string, IdentityResourceModel, IdentityResourceBizModel>,
        IIdentityResourceManagementService
    {

        public IdentityResourceManagementService(ISDbContext dbContext) : base(dbContext)
        {
        }

        /// <summary>
        /// Changes and saves the enabled flag only when it differs, so a repeat call does no write.
        /// </summary>
        public async Task EnableAsync(string name, bool enable)
        {
            var model = DbContext.IdentityResources.Find(name);

            if (model.Enabled != enable)
            {
                model.Enabled = enable;
                DbContext.IdentityResources.Update(model);
                await DbContext.SaveChangesAsync();
            }
        }

        /// <summary>
        /// The predicate is a delegate, not an expression, so it runs in memory over the loaded
        /// resources and their claims rather than in the database query.
        /// </summary>
        public override Task<IEnumerable<IdentityResourceBizModel>> GetAllBizModelsAsync(
            Func<IdentityResourceModel, bool> predicate = null)
        {
            return Task.Run(() =>
            {
                if (predicate != null)
                {
                    return DbContext.IdentityResources.AsNoTracking().Include(i => i.UserClaims)
                                .Where(predicate).Select((i) => i.ToBizModel());
                }
                                
                var models = DbContext.IdentityResources.AsNoTracking().Include(i => i.UserClaims)
                            .Select((i) => i.ToBizModel());
                return models;
            });
        }

        /// <summary>
        /// Matches on Name, the key of this service, loading the claims with it. Returns null when
        /// no resource has that name.
        /// </summary>
        public override Task<IdentityResourceBizModel?> FindBizModelAsync(string key)
        {
            return Task.Run(() =>
            {
                return DbContext.IdentityResources.Include(i => i.UserClaims)
                    .FirstOrDefault(i => i.Name == key)?.ToBizModel();
            });
        }

        /// <summary>
        /// Claims are added to their own set explicitly before the single save, so the resource and
        /// its claims are written together.
        /// </summary>
        public override async Task AddAsync(IdentityResourceModel model)
        {
            await DbContext.IdentityResources.AddAsync(model);

            if (!model.UserClaims.IsNullOrEmpty())
            {
                await DbContext.IdentityResourceClaims.AddRangeAsync(model.UserClaims);
            }
            
            await DbContext.SaveChangesAsync();
        }

        public override async Task AddRangeAsync(IEnumerable<IdentityResourceModel> models)
        {
            // A null or empty sequence saves nothing.
            if (!models.IsNullOrEmpty())
            {
                await DbContext.IdentityResources.AddRangeAsync(models);
                await DbContext.IdentityResourceClaims.AddRangeAsync(models.SelectMany(m => m.UserClaims));

                await DbContext.SaveChangesAsync();
            }
        }
    }
}
