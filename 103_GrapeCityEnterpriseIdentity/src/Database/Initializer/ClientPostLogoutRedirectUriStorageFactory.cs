/*
 * Supplies the post-logout redirect URI seed producer for each environment and hands the host
 * environment to the base factory.
 */
using GrapeCity.Enterprise.Identity.Database.Models;
using Microsoft.Extensions.Hosting;

namespace GrapeCity.Enterprise.Identity.Database.Initializer;

public class ClientPostLogoutRedirectUriStorageFactory: BaseStorageFactory<ClientPostLogoutRedirectUriModel>
{
    public ClientPostLogoutRedirectUriStorageFactory(IHostEnvironment environment): base(environment)
    {
    }

    /// <summary>
    /// Each of these properties builds a new producer on every read, so no producer instance is
    /// shared between calls.
    /// </summary>
    protected override IStorageProducer<ClientPostLogoutRedirectUriModel> DevelopmentProducer =>
        new DevelopmentClientPostLogoutRedirectUriProducer();

    protected override IStorageProducer<ClientPostLogoutRedirectUriModel> AzureDevProducer => new AzureClientPostLogoutRedirectUriProducer();
    protected override IStorageProducer<ClientPostLogoutRedirectUriModel> ProductionProducer =>
        new ProductionClientPostLogoutRedirectUriProducer();
}
