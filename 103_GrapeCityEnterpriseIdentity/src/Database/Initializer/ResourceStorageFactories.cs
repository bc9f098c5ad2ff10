using System.Collections.Generic;
using System.Linq;
using GrapeCity.Enterprise.Identity.Database.Models;
using IdentityServer4.Models;
using Microsoft.Extensions.Hosting;

namespace GrapeCity.Enterprise.Identity.Database.Initializer
{
    public class ApiResourceStorageFactory : BaseStorageFactory<ApiResourceModel>
    {
        public ApiResourceStorageFactory(IHostEnvironment environment) : base(environment)
        {
        }

        protected override IStorageProducer<ApiResourceModel> DevelopmentProducer => new DevelopmentApiResourceProducer();

        protected override IStorageProducer<ApiResourceModel> AzureDevProducer => new AzureDevApiResourceProducer();

        protected override IStorageProducer<ApiResourceModel> ProductionProducer => new ProductionApiResourceProducer();
    }

    /// <summary>
    /// Development adds the test API "api1" to the production resources.
    /// </summary>
    public class DevelopmentApiResourceProducer : IStorageProducer<ApiResourceModel>
    {
        public IEnumerable<ApiResourceModel> Produce()
        {
            return new ProductionApiResourceProducer().Produce()
                .Append(new ApiResourceModel(ApiScopeStorageConsts.Api1, ApiScopeStorageConsts.Api1Desc)).ToList();
        }
    }

    /// <summary>
    /// Each API resource holds the API scope of its own name.
    /// </summary>
    public class ApiResourceScopeStorageFactory : BaseStorageFactory<ApiResourceScopeModel>
    {
        private readonly IHostEnvironment _environment;

        public ApiResourceScopeStorageFactory(IHostEnvironment environment) : base(environment)
        {
            _environment = environment;
        }

        protected override IStorageProducer<ApiResourceScopeModel> DevelopmentProducer =>
            new ApiResourceScopeProducer(new DevelopmentApiResourceProducer(), new DevelopmentApiScopeProducer());

        protected override IStorageProducer<ApiResourceScopeModel> AzureDevProducer =>
            new ApiResourceScopeProducer(new AzureDevApiResourceProducer(), new AzureDevApiScopeProducer());

        protected override IStorageProducer<ApiResourceScopeModel> ProductionProducer =>
            new ApiResourceScopeProducer(new ProductionApiResourceProducer(), new ProductionApiScopeProducer());
    }

    public class ApiResourceScopeProducer : IStorageProducer<ApiResourceScopeModel>
    {
        private readonly IStorageProducer<ApiResourceModel> _resources;
        private readonly IStorageProducer<ApiScopeModel> _scopes;

        public ApiResourceScopeProducer(IStorageProducer<ApiResourceModel> resources, IStorageProducer<ApiScopeModel> scopes)
        {
            _resources = resources;
            _scopes = scopes;
        }

        public IEnumerable<ApiResourceScopeModel> Produce()
        {
            var scopeNames = _scopes.Produce().Select(s => s.Name).ToList();
            return _resources.Produce().Where(r => scopeNames.Contains(r.Name))
                .Select(r => new ApiResourceScopeModel(r.Name, r.Name)).ToList();
        }
    }

    /// <summary>
    /// The standard identity resources: openid, profile and email.
    /// </summary>
    public class IdentityResourceStorageFactory : BaseStorageFactory<IdentityResourceModel>
    {
        public IdentityResourceStorageFactory(IHostEnvironment environment) : base(environment)
        {
        }

        protected override IStorageProducer<IdentityResourceModel> DevelopmentProducer => new DefaultIdentityResourceProducer();

        protected override IStorageProducer<IdentityResourceModel> AzureDevProducer => new DefaultIdentityResourceProducer();

        protected override IStorageProducer<IdentityResourceModel> ProductionProducer => new DefaultIdentityResourceProducer();
    }

    public class DefaultIdentityResourceProducer : IStorageProducer<IdentityResourceModel>
    {
        internal static IEnumerable<IdentityResource> StandardResources => new IdentityResource[]
        {
            new IdentityResources.OpenId(),
            new IdentityResources.Profile(),
            new IdentityResources.Email(),
        };

        public IEnumerable<IdentityResourceModel> Produce()
        {
            return StandardResources.Select(r => new IdentityResourceModel(r.Name, r.DisplayName, r.Description)
            {
                Required = r.Required,
                Emphasize = r.Emphasize,
                ShowInDiscoveryDocument = r.ShowInDiscoveryDocument
            }).ToList();
        }
    }

    public class IdentityResourceClaimStorageFactory : BaseStorageFactory<IdentityResourceClaimModel>
    {
        public IdentityResourceClaimStorageFactory(IHostEnvironment environment) : base(environment)
        {
        }

        protected override IStorageProducer<IdentityResourceClaimModel> DevelopmentProducer => new DefaultIdentityResourceClaimProducer();

        protected override IStorageProducer<IdentityResourceClaimModel> AzureDevProducer => new DefaultIdentityResourceClaimProducer();

        protected override IStorageProducer<IdentityResourceClaimModel> ProductionProducer => new DefaultIdentityResourceClaimProducer();
    }

    public class DefaultIdentityResourceClaimProducer : IStorageProducer<IdentityResourceClaimModel>
    {
        public IEnumerable<IdentityResourceClaimModel> Produce()
        {
            return DefaultIdentityResourceProducer.StandardResources
                .SelectMany(r => r.UserClaims.Select(c => new IdentityResourceClaimModel(r.Name, c))).ToList();
        }
    }

    /// <summary>
    /// The root group.
    /// </summary>
    public class GroupStorageFactory : BaseStorageFactory<GroupModel>
    {
        public GroupStorageFactory(IHostEnvironment environment) : base(environment)
        {
        }

        protected override IStorageProducer<GroupModel> DevelopmentProducer => new DefaultGroupProducer();

        protected override IStorageProducer<GroupModel> AzureDevProducer => new DefaultGroupProducer();

        protected override IStorageProducer<GroupModel> ProductionProducer => new DefaultGroupProducer();
    }

    public class DefaultGroupProducer : IStorageProducer<GroupModel>
    {
        public IEnumerable<GroupModel> Produce()
        {
            return new[]
            {
                new GroupModel(GroupStorageConsts.DefaultRootGroupName, null, UserStorageConsts.UserAdmin.Id)
                {
                    Id = GroupStorageConsts.RootGroupId,
                    Path = GroupStorageConsts.GroupPathDelimiter + GroupStorageConsts.DefaultRootGroupName
                }
            };
        }
    }
}
