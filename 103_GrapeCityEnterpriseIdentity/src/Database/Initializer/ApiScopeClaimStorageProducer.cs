/*
 * Seeds the claims attached to each API scope, with the list chosen by host environment. The
 * factory passes the environment to its base class and overrides three properties, one per
 * environment, each creating a fresh producer whenever it is read. Every producer returns an array
 * in which each claim carries its scope's own name twice. The development list adds api1, giving
 * seven entries against six elsewhere.
 */
using System.Collections.Generic;
using GrapeCity.Enterprise.Identity.Database.Models;
using Microsoft.Extensions.Hosting;

namespace GrapeCity.Enterprise.Identity.Database.Initializer
{
    public class ApiScopeClaimStorageFactory : BaseStorageFactory<ApiScopeClaimModel>
    {
        public ApiScopeClaimStorageFactory(IHostEnvironment environment) : base(environment)
        {
        }

        /// <summary>
        /// This is expression-bodied, so each read yields a new producer instance and nothing is
        /// cached between calls.
        /// </summary>
        protected override IStorageProducer<ApiScopeClaimModel> DevelopmentProducer
            => new DevelopmentApiScopeClaimProducer();

        protected override IStorageProducer<ApiScopeClaimModel> AzureDevProducer => new AzureDevApiScopeClaimProducer();

        protected override IStorageProducer<ApiScopeClaimModel> ProductionProducer => new ProductionApiScopeClaimProducer();
    }

    public class DevelopmentApiScopeClaimProducer : IStorageProducer<ApiScopeClaimModel>
    {
        public IEnumerable<ApiScopeClaimModel> Produce()
        {
            // Seven entries: api1 appears only here, which matches the scope list that
            // DevelopmentApiScopeProducer builds.
            return new[]
            {
                new ApiScopeClaimModel("api1", "api1"),
                new ApiScopeClaimModel("portal", "portal"),
                new ApiScopeClaimModel("admin", "admin"),
                new ApiScopeClaimModel("server_portal", "server_portal"),
                new ApiScopeClaimModel("storage", "storage"),
                new ApiScopeClaimModel("scheduler", "scheduler"),
                new ApiScopeClaimModel("cache", "cache"),
            };
        }
    }

    public class AzureDevApiScopeClaimProducer : IStorageProducer<ApiScopeClaimModel>
    {
        public IEnumerable<ApiScopeClaimModel> Produce()
        {
            // Same six entries as the production list, written as literals rather than
            // ApiScopeStorageConsts values, so a scope added to one non-development environment
            // must be added to the other by hand.
            return new[]
            {
                new ApiScopeClaimModel("portal", "portal"),
                new ApiScopeClaimModel("admin", "admin"),
                new ApiScopeClaimModel("server_portal", "server_portal"),
                new ApiScopeClaimModel("storage", "storage"),
                new ApiScopeClaimModel("scheduler", "scheduler"),
                new ApiScopeClaimModel("cache", "cache"),
            };
        }
    }

    /// <summary>
    /// The six shared scope claims, each named after its scope as in the other lists.
    /// </summary>
    public class ProductionApiScopeClaimProducer : IStorageProducer<ApiScopeClaimModel>
    {
        public IEnumerable<ApiScopeClaimModel> Produce()
        {
            return new[]
            {
                new ApiScopeClaimModel("portal", "portal"),
                new ApiScopeClaimModel("admin", "admin"),
                new ApiScopeClaimModel("server_portal", "server_portal"),
                new ApiScopeClaimModel("storage", "storage"),
                new ApiScopeClaimModel("scheduler", "scheduler"),
                new ApiScopeClaimModel("cache", "cache"),
            };
        }
    }
}
