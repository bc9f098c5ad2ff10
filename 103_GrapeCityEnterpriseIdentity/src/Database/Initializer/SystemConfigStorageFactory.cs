/*
 * Maps every host environment to DefaultSystemConfigProducer, so development, Azure dev and
 * production all seed the same four SystemConfig rows. Only the identity region changes the images
 * and the lock time. Each property read creates a new producer.
 */
using Microsoft.Extensions.Hosting;
using GrapeCity.Enterprise.Identity.Database.Models;

namespace GrapeCity.Enterprise.Identity.Database.Initializer
{
    public class SystemConfigStorageFactory : BaseStorageFactory<TenantSettingModel>
    {
        public SystemConfigStorageFactory(IHostEnvironment environment) : base(environment)
        { }

        protected override IStorageProducer<TenantSettingModel> DevelopmentProducer => new DefaultSystemConfigProducer();

        protected override IStorageProducer<TenantSettingModel> AzureDevProducer => new DefaultSystemConfigProducer();

        protected override IStorageProducer<TenantSettingModel> ProductionProducer => new DefaultSystemConfigProducer();
    }
}
