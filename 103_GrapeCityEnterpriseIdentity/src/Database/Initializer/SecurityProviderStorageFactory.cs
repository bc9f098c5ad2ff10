/*
 * Maps each host environment to a security provider producer. Development, Azure dev and
 * production all use DefaultSecurityProviderProducer, so every environment seeds the same single
 * "local" provider. Each property read creates a new producer.
 */
using GrapeCity.Enterprise.Identity.Database.Models;
using Microsoft.Extensions.Hosting;

namespace GrapeCity.Enterprise.Identity.Database.Initializer
{
    public class SecurityProviderStorageFactory : BaseStorageFactory<SecurityProviderModel>
    {
        public SecurityProviderStorageFactory(IHostEnvironment environment) : base(environment){}

        protected override IStorageProducer<SecurityProviderModel> DevelopmentProducer => new DefaultSecurityProviderProducer();

        protected override IStorageProducer<SecurityProviderModel> AzureDevProducer => new DefaultSecurityProviderProducer();

        protected override IStorageProducer<SecurityProviderModel> ProductionProducer => new DefaultSecurityProviderProducer();
    }
}
