/*
 * Supplies the seed API resources for two environments: each Produce call builds and returns a new
 * array of six name and description pairs. The two lists are identical, and their names are the
 * same six used by the non-development scope and scope claim producers, so adding or renaming a
 * resource means editing both classes to keep them in step.
 */
using System.Collections.Generic;
using GrapeCity.Enterprise.Identity.Database.Models;

namespace GrapeCity.Enterprise.Identity.Database.Initializer
{
    public class AzureDevApiResourceProducer : IStorageProducer<ApiResourceModel>
    {
        public IEnumerable<ApiResourceModel> Produce()
        {
            // Names here are literal strings rather than the ApiScopeStorageConsts values, so
            // renaming a constant there does not change them.
            return new[]
            {
                new ApiResourceModel("portal", "API for accessing user resources and assets"),
                new ApiResourceModel("admin", "API for managing server setup"),
                new ApiResourceModel("server_portal", "API for accessing user resources and assets"),
                new ApiResourceModel("storage", "API for accessing user resources and assets"),
                new ApiResourceModel("scheduler", "API for accessing user resources and assets"),
                new ApiResourceModel("cache", "API for accessing user resources and assets"),
            };
        }
    }

    public class ProductionApiResourceProducer : IStorageProducer<ApiResourceModel>
    {
        public IEnumerable<ApiResourceModel> Produce()
        {
            return new[]
            {
                new ApiResourceModel("portal", "API for accessing user resources and assets"),
                new ApiResourceModel("admin", "API for managing server setup"),
                new ApiResourceModel("server_portal", "API for accessing user resources and assets"),
                new ApiResourceModel("storage", "API for accessing user resources and assets"),
                new ApiResourceModel("scheduler", "API for accessing user resources and assets"),
                new ApiResourceModel("cache", "API for accessing user resources and assets"),
            };
        }
    }
}
