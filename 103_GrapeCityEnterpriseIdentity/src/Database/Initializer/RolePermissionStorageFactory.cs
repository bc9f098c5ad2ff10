/*
 * Plugs the default role-permission producer into the base storage factory for the development,
 * Azure dev and production environments alike, creating a new producer on each property access.
 */
using GrapeCity.Enterprise.Identity.Database.Models;
using Microsoft.Extensions.Hosting;

namespace GrapeCity.Enterprise.Identity.Database.Initializer
{
    public class RolePermissionStorageFactory : BaseStorageFactory<RolePermissionModel>
    {
        public RolePermissionStorageFactory(IHostEnvironment environment) : base(environment)
        {
        }

        protected override IStorageProducer<RolePermissionModel> DevelopmentProducer => new DefaultRolePermissionStorageProducer();

        protected override IStorageProducer<RolePermissionModel> AzureDevProducer => new DefaultRolePermissionStorageProducer();

        protected override IStorageProducer<RolePermissionModel> ProductionProducer => new DefaultRolePermissionStorageProducer();
    }
}
