/*
 * Wraps the internal ElasticSearchDSLConnection as a provider connection. It creates the inner
 * connection, with or without a connection string, and hands out GcElasticSearchCommand objects
 * tied to this wrapper.
 */
using GrapeCity.Data.DataSource.Common.Abstraction.Wrappers;
using GrapeCity.Enterprise.Data.DataSource.Common.Parameter;
using GrapeCity.Enterprise.Data.DataSource.Common.Provider;
using GrapeCity.Enterprise.Data.DataSource.Common.Schema;
using GrapeCity.Enterprise.Data.DataSource.Native.ElasticSearchDSL.Internal;

namespace GrapeCity.Enterprise.Data.DataSource.Native.ElasticSearchDSL
{
    /// <summary>
    /// Links this connection type to ElasticSearchProviderInfo so the framework can find the
    /// provider's capabilities from the connection class.
    /// </summary>
    [ProviderInfoAttribute(typeof(ElasticSearchProviderInfo))]
    public class GcElasticSearchConnection : DbConnectionWrap<ElasticSearchDSLConnection, ElasticSearchDSLCommand, GCDbParameter>, IGetUnifiedSchema
    {
        public GcElasticSearchConnection() { }

        public GcElasticSearchConnection(string connectionString) : base(connectionString) { }

        protected override DbCommandWrap<ElasticSearchDSLConnection, ElasticSearchDSLCommand, GCDbParameter> CreateDbCommandWrap()
        {
            // Uses the internal constructor so that the new command is attached to this
            // connection.
            return new GcElasticSearchCommand(this);
        }

        protected override ElasticSearchDSLConnection CreateInnerConnection()
        {
            return new ElasticSearchDSLConnection();
        }

        /// <summary>
        /// Passes the connection string through unchanged to the inner connection.
        /// </summary>
        protected override ElasticSearchDSLConnection CreateInnerConnection(string connectionString)
        {
            return new ElasticSearchDSLConnection(connectionString);
        }
    }
}
