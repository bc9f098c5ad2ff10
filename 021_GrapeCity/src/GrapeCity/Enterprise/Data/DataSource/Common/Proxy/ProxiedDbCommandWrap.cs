using GrapeCity.Data.DataSource.Common.Abstraction.Wrappers;
using GrapeCity.Enterprise.Data.DataSource.Common.Parameter;
using GrapeCity.Enterprise.Data.DataSource.Common.Provider;

namespace GrapeCity.Enterprise.Data.DataSource.Common.Proxy
{
    /// <summary>
    /// Base of the proxied providers' commands; the provider info is the one of the connection's
    /// [ProviderInfoAttribute].
    /// </summary>
    public abstract class ProxiedDbCommandWrap : DbCommandWrap<ProxiedConnection, ProxiedCommand, GCDbParameter>
    {
        protected ProxiedDbCommandWrap()
        {
        }

        protected override ProviderInfoBase ProviderInfo => ProxiedConnectionProviderMap.GetOrAddProviderInfo(Connection);

        protected override ProxiedCommand CreateInnerCommand(ProxiedConnection connection)
        {
            return (ProxiedCommand)connection.CreateCommand();
        }
    }
}
