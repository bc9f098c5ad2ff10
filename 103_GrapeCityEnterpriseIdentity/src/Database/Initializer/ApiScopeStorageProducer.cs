/*
 * Seeds the API scopes per host environment, keeping each scope name and description in one place
 * as constants that the three producers read. The factory passes the environment to its base class
 * and returns a new producer each time one of its environment properties is read. The development
 * producer returns seven scopes, including the test scope api1. The Azure dev and production
 * producers return the same six, in the same order.
 */
using System.Collections.Generic;
using GrapeCity.Enterprise.Identity.Database.Models;
using Microsoft.Extensions.Hosting;

namespace GrapeCity.Enterprise.Identity.Database.Initializer
{
    /// <summary>
    /// These are compile-time constants, so their values are copied into calling code at build
    /// time. The API resource and scope claim producers write the same scope names as literals
    /// instead of reading these.
    /// </summary>
    public class ApiScopeStorageConsts
    {
        public const string Api1 = "api1";
        /// <summary>
        /// Api1 and its description are read only by the development producer.
        /// </summary>
        public const string Api1Desc = "Grapecity Enterprise test APIClient.";
        public const string Portal = "portal";
        /// <summary>
        /// Apart from api1, five scopes share this description text and only AdminDesc differs, so
        /// descriptions cannot be used to tell scopes apart.
        /// </summary>
        public const string PortalDesc= "API for accessing user resources and assets";
        public const string Admin = "admin";
        public const string AdminDesc = "API for managing server setup";
        public const string ServerPortal = "server_portal";
        public const string ServerPortalDesc = "API for accessing user resources and assets";
        public const string Storage = "storage";
        public const string StorageDesc= "API for accessing user resources and assets";
        public const string Scheduler = "scheduler";
        public const string SchedulerDesc = "API for accessing user resources and assets";
        public const string Cache = "cache";
        public const string CacheDesc = "API for accessing user resources and assets";
    }

    public class ApiScopeStorageFactory : BaseStorageFactory<ApiScopeModel>
    {
        public ApiScopeStorageFactory(IHostEnvironment environment) : base(environment)
        {
        }

        /// <summary>
        /// Each override returns a fresh producer per read. The base class receives only the
        /// environment, not a list.
        /// </summary>
        protected override IStorageProducer<ApiScopeModel> DevelopmentProducer => new DevelopmentApiScopeProducer();

        protected override IStorageProducer<ApiScopeModel> AzureDevProducer => new AzureDevApiScopeProducer();

        protected override IStorageProducer<ApiScopeModel> ProductionProducer => new ProductionApiScopeProducer();
    }

    public class DevelopmentApiScopeProducer : IStorageProducer<ApiScopeModel>
    {
        public IEnumerable<ApiScopeModel> Produce()
        {
            // Each name constant is paired with its description constant. A mismatched pair here
            // would seed a scope with another scope's text without any error.
            return new[]
            {
                new ApiScopeModel(ApiScopeStorageConsts.Api1, ApiScopeStorageConsts.Api1Desc),
                new ApiScopeModel(ApiScopeStorageConsts.Portal, ApiScopeStorageConsts.PortalDesc),
                new ApiScopeModel(ApiScopeStorageConsts.Admin, ApiScopeStorageConsts.AdminDesc),
                new ApiScopeModel(ApiScopeStorageConsts.ServerPortal, ApiScopeStorageConsts.ServerPortalDesc),
                new ApiScopeModel(ApiScopeStorageConsts.Storage, ApiScopeStorageConsts.StorageDesc),
                new ApiScopeModel(ApiScopeStorageConsts.Scheduler, ApiScopeStorageConsts.SchedulerDesc),
                new ApiScopeModel(ApiScopeStorageConsts.Cache, ApiScopeStorageConsts.CacheDesc),
            };
        }
    }

    public class AzureDevApiScopeProducer : IStorageProducer<ApiScopeModel>
    {
        public IEnumerable<ApiScopeModel> Produce()
        {
            // Identical to the production list below; api1 is left out of both.
            return new[]
            {
                new ApiScopeModel(ApiScopeStorageConsts.Portal, ApiScopeStorageConsts.PortalDesc),
                new ApiScopeModel(ApiScopeStorageConsts.Admin, ApiScopeStorageConsts.AdminDesc),
                new ApiScopeModel(ApiScopeStorageConsts.ServerPortal, ApiScopeStorageConsts.ServerPortalDesc),
                new ApiScopeModel(ApiScopeStorageConsts.Storage, ApiScopeStorageConsts.StorageDesc),
                new ApiScopeModel(ApiScopeStorageConsts.Scheduler, ApiScopeStorageConsts.SchedulerDesc),
                new ApiScopeModel(ApiScopeStorageConsts.Cache, ApiScopeStorageConsts.CacheDesc),
            };
        }
    }

    public class ProductionApiScopeProducer : IStorageProducer<ApiScopeModel>
    {
        public IEnumerable<ApiScopeModel> Produce()
        {
            return new[]
            {
                new ApiScopeModel(ApiScopeStorageConsts.Portal, ApiScopeStorageConsts.PortalDesc),
                new ApiScopeModel(ApiScopeStorageConsts.Admin, ApiScopeStorageConsts.AdminDesc),
                new ApiScopeModel(ApiScopeStorageConsts.ServerPortal, ApiScopeStorageConsts.ServerPortalDesc),
                new ApiScopeModel(ApiScopeStorageConsts.Storage, ApiScopeStorageConsts.StorageDesc),
                new ApiScopeModel(ApiScopeStorageConsts.Scheduler, ApiScopeStorageConsts.SchedulerDesc),
                new ApiScopeModel(ApiScopeStorageConsts.Cache, ApiScopeStorageConsts.CacheDesc),
            };
        }
    }
}
