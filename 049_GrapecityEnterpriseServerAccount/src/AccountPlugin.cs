using Grapecity.Enterprise.Server.Account.Model;
using Grapecity.Enterprise.Server.Account.Services;
using Grapecity.Enterprise.Server.Plugins;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace Grapecity.Enterprise.Server.Account
{
    /// <summary>
    /// Entry class of the Account plug-in: its controllers become part of the server, its role
    /// document columns are a storage collection, and their service is registered.
    /// </summary>
    public class AccountPlugin : ServerPlugin
    {
        public AccountPlugin() : base("account", "Account Plugin")
        {
            StorageCollections = new[] { typeof(RoleDocumentColumn) };
        }

        public void ConfigureServices(IServiceCollection services, IConfiguration configuration)
        {
            services.AddSingleton<IRoleDocumentColumnServices, RoleDocumentColumnServices>();
        }
    }
}
