/*
 * Picks the client scope seed producer per environment. Development gets its own producer, while
 * Azure dev and production share the non-development one, built anew on each read.
 */
using GrapeCity.Enterprise.Identity.Database.Models;
using Microsoft.Extensions.Hosting;

namespace GrapeCity.Enterprise.Identity.Database.Initializer;

public class ClientScopeStorageFactory: BaseStorageFactory<ClientScopeModel>
{
    public ClientScopeStorageFactory(IHostEnvironment environment) : base(environment)
    {
    }

    protected override IStorageProducer<ClientScopeModel> DevelopmentProducer =>
        new DevelopmentClientScopeProducer();

    protected override IStorageProducer<ClientScopeModel> AzureDevProducer =>
        new NonDevelopmentClientScopeProducer();

    protected override IStorageProducer<ClientScopeModel> ProductionProducer =>
        new NonDevelopmentClientScopeProducer();
}
