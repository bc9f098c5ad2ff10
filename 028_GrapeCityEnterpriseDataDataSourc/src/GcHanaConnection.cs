/*
 * Wraps a SAP HANA connection behind DbConnectionWrap. It creates the inner HanaConnection with or
 * without a connection string and hands out GcHanaCommand instances tied to this wrapper. The
 * shorter IGetUnifiedSchema overloads fall through to the three-argument one, which passes the
 * work to HanaSchemaUnifier. Disposal closes the inner connection if it is still open.
 */
using System.Data;
using GrapeCity.Data.DataSource.Common.Abstraction.Wrappers;
using GrapeCity.Enterprise.Data.DataSource.Common.Provider;
using GrapeCity.Enterprise.Data.DataSource.Common.Schema;
using GrapeCity.Enterprise.Data.DataSource.Hana.Internal;
using Sap.Data.Hana;

namespace GrapeCity.Enterprise.Data.DataSource.Hana
{
    [ProviderInfoAttribute(typeof(HanaProviderInfo))]
    public class GcHanaConnection : DbConnectionWrap<HanaConnection, HanaCommand, HanaParameter>, IGetUnifiedSchema
    {
        public GcHanaConnection()
        {
        }

        public GcHanaConnection(string connectionString)
            : base(connectionString)
        {
        }

        protected override DbCommandWrap<HanaConnection, HanaCommand, HanaParameter> CreateDbCommandWrap()
        {
            return new GcHanaCommand(this);
        }

        protected override HanaConnection CreateInnerConnection()
        {
            return new HanaConnection();
        }

        protected override HanaConnection CreateInnerConnection(string connectionString)
        {
            return new HanaConnection(connectionString);
        }

        DataTable IGetUnifiedSchema.GetSchema()
        {
            // With no collection name given, the "tables" collection is requested.
            return ((IGetUnifiedSchema)this).GetSchema("tables");
        }

        DataTable IGetUnifiedSchema.GetSchema(string collectionName)
        {
            // Calls the full overload with null restrictions.
            return ((IGetUnifiedSchema)this).GetSchema(collectionName, null);
        }

        DataTable IGetUnifiedSchema.GetSchema(string collectionName, string[] restrictionValues)
        {
            return new HanaSchemaUnifier().UnifySchema(this, collectionName, restrictionValues);
        }

        protected override void Dispose(bool disposing)
        {
            // Close is attempted only when an inner connection exists and is not already Closed.
            // Any exception it throws is discarded, so disposal does not fail because of it.
            if (UnderlyingConnection != null && UnderlyingConnection.State != System.Data.ConnectionState.Closed)
            {
                try
                {
                    UnderlyingConnection.Close();
                }
                catch
                {
                }
            }
        }
    }
}
