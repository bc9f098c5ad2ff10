/*
 * Chooses which role producer seeds storage for each host environment. Development gets the set
 * that includes the test role, while Azure dev and production get only the three built-in roles.
 * Each property read creates a new producer.
 */
using GrapeCity.Enterprise.Identity.Database.Models;
using Microsoft.Extensions.Hosting;

namespace GrapeCity.Enterprise.Identity.Database.Initializer
{
    public class RoleStorageFactory : BaseStorageFactory<RoleModel>
    {
        public RoleStorageFactory(IHostEnvironment environment) : base(environment){}

        protected override IStorageProducer<RoleModel> DevelopmentProducer => new NonProductionRoleStorageProducer();

        protected override IStorageProducer<RoleModel> AzureDevProducer => new ProductionRoleStorageProducer();

        protected override IStorageProducer<RoleModel> ProductionProducer => new ProductionRoleStorageProducer();
    }
}
