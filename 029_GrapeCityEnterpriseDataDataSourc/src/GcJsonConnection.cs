/*
 * Chooses, from the connection string, which concrete JSON connection a GcJsonConnection switches
 * to: a multi-base-URI network connection, a network connection when the resolved loader is a
 * NetSourceLoader, or otherwise the legacy wrapped connection. The legacy connection wraps
 * JsonConnectionImpl and creates GcJsonCommand instances bound to itself. It answers unified
 * schema requests through CustomDataSourceSchemaUnifier.
 */
using System.Data.Common;
using GrapeCity.Data.DataSource.Common.Abstraction.Wrappers;
using GrapeCity.Enterprise.Data.DataSource.Common.Provider;
using GrapeCity.Enterprise.Data.DataSource.Extension;
using GrapeCity.Enterprise.Data.DataSource.Json.Internal;
using GrapeCity.Enterprise.Data.DataSource.Common.Parameter;
using GrapeCity.Enterprise.Data.DataSource.Common.Schema;
using System.Data;

namespace GrapeCity.Enterprise.Data.DataSource.Json
{
    [ProviderInfoAttribute(typeof(JsonProviderInfo))]
    public class GcJsonConnection : GcConnectionSwitch
    {
        public GcJsonConnection() : base()
        {
        }

        public GcJsonConnection(string connectionString) : base(connectionString)
        {
        }

        /// <summary>
        /// The order of checks matters: a string that passes the multi-base-URI check returns
        /// before any loader is resolved.
        /// </summary>
        protected override DbConnection ChooseConnection(string connectionString)
        {
            if (GcMultiBaseURINetworkJsonConnection.ContainsWebConfigWithMultiBaseURI(connectionString))
            {
                return new GcMultiBaseURINetworkJsonConnection(connectionString);
            }

            // The loader decides between network and legacy handling. A string whose loader is a
            // NetSourceLoader gets GcNetworkJsonConnection, and any other loader gets the legacy
            // connection.
            var loader = SourceLoaderProvider.GetLoader(connectionString);
            if (loader is NetSourceLoader)
            {
                return new GcNetworkJsonConnection(connectionString);
            }
            else
            {
                return new GcJsonConnectionLegacy(connectionString);
            }
        }
    }

    /// <summary>
    /// Holds a JsonConnectionImpl through DbConnectionWrap and also implements IGetUnifiedSchema
    /// explicitly.
    /// </summary>
    internal class GcJsonConnectionLegacy : DbConnectionWrap<JsonConnectionImpl, JsonCommandImpl, GCDbParameter>, IGetUnifiedSchema
    {
        public GcJsonConnectionLegacy() : base()
        {
        }

        public GcJsonConnectionLegacy(string connectionString) : base(connectionString)
        {
        }

        protected override DbCommandWrap<JsonConnectionImpl, JsonCommandImpl, GCDbParameter> CreateDbCommandWrap()
        {
            return new GcJsonCommand(this);
        }

        protected override JsonConnectionImpl CreateInnerConnection()
        {
            return new JsonConnectionImpl();
        }

        protected override JsonConnectionImpl CreateInnerConnection(string connectionString)
        {
            return new JsonConnectionImpl(connectionString);
        }

        DataTable IGetUnifiedSchema.GetSchema()
        {
            // The cast to the interface is needed because these members are explicit
            // implementations. With no collection name, the call chain resolves to
            // GetSchema("tables", null).
            return (this as IGetUnifiedSchema).GetSchema("tables");
        }

        DataTable IGetUnifiedSchema.GetSchema(string collectionName)
        {
            return (this as IGetUnifiedSchema).GetSchema(collectionName, null);
        }

        DataTable IGetUnifiedSchema.GetSchema(string collectionName, string[] restrictionValues)
        {
            // A new unifier is made on every call, so no state is kept between schema requests.
            SchemaUnifierBase providerSpecificSchema = new CustomDataSourceSchemaUnifier();
            return providerSpecificSchema.UnifySchema(this, collectionName, restrictionValues);
        }
    }
}
