/*
 * Supplies the seed tenants for every hosting environment. All three environment hooks return
 * DefaultTenantProducer, which yields only the global tenant.
 */
using GrapeCity.Enterprise.Identity.Database.Models;
using Microsoft.Extensions.Hosting;

namespace GrapeCity.Enterprise.Identity.Database.Initializer;

public class TenantStorageFactory : BaseStorageFactory<TenantModel>
{
    public TenantStorageFactory(IHostEnvironment environment) : base(environment)
    {
    }

    protected override IStorageProducer<TenantModel> DevelopmentProducer => new DefaultTenantProducer();

    protected override IStorageProducer<TenantModel> AzureDevProducer => new DefaultTenantProducer();

    protected override IStorageProducer<TenantModel> ProductionProducer => new DefaultTenantProducer();
}

public class DefaultTenantProducer : IStorageProducer<TenantModel>
{
    public IEnumerable<TenantModel> Produce()
    {
        return new[] { Consts.GlobalTenant };
    }
}
