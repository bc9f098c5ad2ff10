/*
 * Supplies the sign-in redirect URI seed producer for each environment and passes the host
 * environment to the base factory. Each property returns a fresh producer instance on every read.
 */
using GrapeCity.Enterprise.Identity.Database.Models;
using Microsoft.Extensions.Hosting;

namespace GrapeCity.Enterprise.Identity.Database.Initializer;

public class ClientRedirectUriStorageFactory : BaseStorageFactory<ClientRedirectUriModel>
{
    public ClientRedirectUriStorageFactory(IHostEnvironment environment) : base(environment)
    {
    }

    protected override IStorageProducer<ClientRedirectUriModel> DevelopmentProducer =>
        new DevelopmentClientRedirectUriProducer();

    protected override IStorageProducer<ClientRedirectUriModel> AzureDevProducer => new AzureClientRedirectUriProducer();

    protected override IStorageProducer<ClientRedirectUriModel> ProductionProducer =>
        new ProductionClientRedirectUriProducer();
}
