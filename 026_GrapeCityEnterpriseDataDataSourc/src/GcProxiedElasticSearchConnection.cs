/*
 * Binds the ElasticSearch command wrapper and schema unifier to a proxied connection and declines
 * to list databases.
 */
using GrapeCity.Enterprise.Data.DataSource.Common.Provider;
using GrapeCity.Enterprise.Data.DataSource.Common.Proxy;

namespace GrapeCity.Enterprise.Data.DataSource.Proxied.ElasticSearch
{
    /// <summary>
    /// The attribute links this connection to ProxiedElasticSearchProviderInfo, whose quoting and
    /// preview rules then apply to it.
    /// </summary>
    [ProviderInfoAttribute(typeof(ProxiedElasticSearchProviderInfo))]
    public class GcProxiedElasticSearchConnection : ProxiedDbConnectionWrap<GcProxiedElasticSearchCommand, ProxiedElasticSearchSchemaUnifier>
    {
        public GcProxiedElasticSearchConnection(string connectionString, IProxyProvider proxy)
            : base(connectionString, proxy)
        {
        }

        public override string[] GetDatabases()
        {
            // 不应获取数据库列表
            return null;
        }
    }
}
