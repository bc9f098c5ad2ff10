/*
 * Wraps OdbcConnection so the shared connection base can build the inner connection, with or
 * without a connection string, and ODBC command wrappers bound to this connection. The three
 * IGetUnifiedSchema overloads feed into the one taking restrictions, which passes the connection
 * to OdbcSchemaUnifier to reshape the driver's schema tables into common column names.
 */
using GrapeCity.Data.DataSource.Common.Abstraction.Wrappers;
using GrapeCity.Enterprise.Data.DataSource.Common.Provider;
using GrapeCity.Enterprise.Data.DataSource.Common.Schema;
using GrapeCity.Enterprise.Data.DataSource.ODBC.Internal;
using System.Data;
using System.Data.Odbc;
using System.Diagnostics.CodeAnalysis;

namespace GrapeCity.Enterprise.Data.DataSource.ODBC
{
    /// <summary>
    /// 数据连接对象
    /// </summary>
    [ProviderInfoAttribute(typeof(OdbcProviderInfo))]
    public class GcOdbcConnection : DbConnectionWrap<OdbcConnection, OdbcCommand, OdbcParameter>, IGetUnifiedSchema
    {
        public GcOdbcConnection() : base() { }

        public GcOdbcConnection(string connectionString) : base(connectionString) { }

        protected override DbCommandWrap<OdbcConnection, OdbcCommand, OdbcParameter> CreateDbCommandWrap()
            => new GcOdbcCommand(this);

        protected override OdbcConnection CreateInnerConnection()
            => new OdbcConnection();

        protected override OdbcConnection CreateInnerConnection(string connectionString)
            => new OdbcConnection(connectionString);

        /// <summary>
        /// With no collection name given, the tables collection is requested.
        /// </summary>
        DataTable IGetUnifiedSchema.GetSchema()
        {
            return ((IGetUnifiedSchema)this).GetSchema("tables");
        }

        /// <summary>
        /// Passes null restrictions, so the driver is asked for the whole collection.
        /// </summary>
        DataTable IGetUnifiedSchema.GetSchema(string collectionName)
        {
            return ((IGetUnifiedSchema)this).GetSchema(collectionName, null);
        }

        [SuppressMessage("Major Code Smell", "S2368:Public methods should not have multidimensional array parameters", Justification = "<挂起>")]
        DataTable IGetUnifiedSchema.GetSchema(string collectionName, string[] restrictionValues)
        {
            return new OdbcSchemaUnifier().UnifySchema(this, collectionName, restrictionValues);
        }

        /// <summary>
        /// The inner connection is closed only when it exists and is not already Closed. Any
        /// exception from Close is swallowed, so disposal does not throw.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if ((UnderlyingConnection != null) && (UnderlyingConnection.State != ConnectionState.Closed))
            {
                try
                {
                    UnderlyingConnection.Close();
                }
                catch { }
            }
        }
    }
}
