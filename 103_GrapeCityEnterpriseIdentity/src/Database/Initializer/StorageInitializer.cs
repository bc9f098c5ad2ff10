/*
 * Seeds and upgrades the identity database. Initialize walks a fixed sequence of storage
 * factories. For each one it takes the factory's producer, produces the default entities, and
 * inserts them only when that entity's table is still empty. After seeding, a list of revisers
 * patches existing data, with one extra reviser in the CN region. Any exception is logged and
 * rethrown. Tables saved before the failure stay saved, because each one was committed by its own
 * SaveChanges.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.Enterprise.Identity.Database.Models;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
namespace GrapeCity.Enterprise.Identity.Database.Initializer
{
    public class StorageInitializer
    {
        private static IEnumerable<TStorageModel> ProduceEntities<TStorageModel>(IStorageFactory<TStorageModel> factory) where TStorageModel : class => factory.GetProducer().Produce();

        /// <summary>
        /// Seeding is all-or-nothing for each entity type. If even one row of that type exists,
        /// none of the produced entities are added. For example, a database that already holds any
        /// role never receives the testuser role, even in development, so defaults for populated
        /// tables have to come from a reviser.
        /// </summary>
        private static void StoreEntities<TStorageModel>(ISDbContext dbContext, IEnumerable<TStorageModel> entities) where TStorageModel : class
        {
            if (!dbContext.Set<TStorageModel>().Any())
            {
                dbContext.AddRange(entities);
                // Each type is saved separately, so it is committed before the next factory runs.
                dbContext.SaveChanges();
            }
        }

        private static void AddEntities<TStorageModel>(ISDbContext dbContext, IStorageFactory<TStorageModel> factory) where TStorageModel : class
        {
            var entities = ProduceEntities(factory);

            StoreEntities(dbContext, entities);
        }

        private static void ReviseStorage(ISDbContext dbContext, IConfiguration config)
        {
            // Revisers run in list order against the same context. SecurityProviderReviser catches
            // its own errors, but an exception escaping any other reviser skips the rest and
            // reaches Initialize's catch.
            List<IStorageReviser> revisers = new()
            {
                new ClientReviser(dbContext, config),

                new PermissionReviser(dbContext),

                new RolePermissionReviser(dbContext),

                new ClaimMappingReviser(dbContext),

                new SecurityProviderReviser(dbContext),

                new TenantReviser(dbContext),

                new CookieLifetimeReviser(dbContext),
            };

            // The CN reviser is appended after all the common revisers, so it runs last.
            if (IdentityRegionHolder.IdentityRegion == IdentityRegion.CN)
            {
                revisers.Add(new CNProductSettingsReviser(dbContext));
            }

            foreach (var reviser in revisers)
            {
                reviser.Revise();
            }
        }
  
        /// <summary>
        /// Types that link two others are stored after both of them, for example roles and
        /// permissions before role-permission pairs, and users and groups before user-group links.
        /// </summary>
        public static void Initialize(ISDbContext dbContext, IHostEnvironment environment, IConfiguration config, ILogger logger)
        {
            try
            {
                AddEntities(dbContext, new ApiResourceStorageFactory(environment));

                AddEntities(dbContext, new ApiScopeStorageFactory(environment));

                AddEntities(dbContext, new ApiScopeClaimStorageFactory(environment));

                AddEntities(dbContext, new ApiResourceScopeStorageFactory(environment));

                AddEntities(dbContext, new IdentityResourceStorageFactory(environment));

                AddEntities(dbContext, new IdentityResourceClaimStorageFactory(environment));

                AddEntities(dbContext, new ClientStorageFactory(environment));

                AddEntities(dbContext, new ClientGrantTypeStorageFactory(environment));

                AddEntities(dbContext, new ClientScopeStorageFactory(environment));

                AddEntities(dbContext, new ClientCorsOriginStorageFactory(environment));

                AddEntities(dbContext, new ClientRedirectUriStorageFactory(environment));

                AddEntities(dbContext, new ClientPostLogoutRedirectUriStorageFactory(environment));

                AddEntities(dbContext, new PermissionStorageFactory(environment));

                AddEntities(dbContext, new RoleStorageFactory(environment));

                AddEntities(dbContext, new RolePermissionStorageFactory(environment));

                AddEntities(dbContext, new UserStorageFactory(environment));

                AddEntities(dbContext, new UserRoleStorageFactory(environment));

                AddEntities(dbContext, new GroupStorageFactory(environment));

                AddEntities(dbContext, new UserGroupStorageFactory(environment));

                AddEntities(dbContext, new SecurityProviderStorageFactory(environment));

                AddEntities(dbContext, new SystemConfigStorageFactory(environment));

                AddEntities(dbContext, new ClaimMappingStorageFactory(environment));

                AddEntities(dbContext, new TenantStorageFactory(environment));

                // Revisers run even on a freshly seeded database, so they must leave the
                // just-produced defaults intact or repeat their changes harmlessly.
                ReviseStorage(dbContext, config);
            }
            catch (Exception ex)
            {
                // With a null logger nothing is logged. The bare throw still rethrows the original
                // exception with its stack trace.
                logger?.LogError(ex, "Initialize the identity service database failed.");

                throw;
            }
        }
    }
}
