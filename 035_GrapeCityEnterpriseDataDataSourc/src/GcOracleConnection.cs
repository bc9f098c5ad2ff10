/*
 * Wraps OracleConnection for the generic connection layer. It creates the inner connection, hands
 * out GcOracleCommand instances bound to itself, and answers database-name and schema requests.
 * The schema overloads chain down to the three-argument GetSchema, which defaults to the "tables"
 * collection and null restrictions and passes the request to OracleSchemaUnifier.
 */
using GrapeCity.Data.DataSource.Common.Abstraction.Wrappers;
using GrapeCity.Enterprise.Data.DataSource.Common.Provider;
using GrapeCity.Enterprise.Data.DataSource.Common.Schema;
using GrapeCity.Enterprise.Data.DataSource.Oracle.Internal;
using Oracle.ManagedDataAccess.Client;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;

namespace GrapeCity.Enterprise.Data.DataSource.Oracle
{
    [ProviderInfoAttribute(typeof(OracleProviderInfo))]
    public class GcOracleConnection : DbConnectionWrap<OracleConnection, OracleCommand, OracleParameter>, IGetUnifiedSchema, IGetDatabases
    {
        public GcOracleConnection() : base()
        {
        }

        public GcOracleConnection(string connectionString) :
             base(connectionString)
        {

        }

        /// <summary>
        /// Opens the connection if it is not already Open and leaves it open on return. Dual has a
        /// single row, so the array holds one name.
        /// </summary>
        public string[] GetDatabases()
        {
            var databaseList = new List<string>();
            if (this.State != ConnectionState.Open)
            {
                this.Open();
            }
            // This raw OracleCommand runs on UnderlyingConnection outside the wrapper, so no array
            // conversion or reader type mapping applies to it.
            using var cmd = new OracleCommand("select ora_database_name from dual", this.UnderlyingConnection);
            using var r = cmd.ExecuteReader();
            while (r.Read())
            {
                databaseList.Add(r[0].ToString());
            }
            return databaseList.ToArray();
        }

        protected override DbCommandWrap<OracleConnection, OracleCommand, OracleParameter> CreateDbCommandWrap()
        {
            return new GcOracleCommand(this);
        }

        protected override OracleConnection CreateInnerConnection()
        {
            return new OracleConnection();
        }

        protected override OracleConnection CreateInnerConnection(string connectionString)
        {
            return new OracleConnection(connectionString);
        }

        /// <summary>
        /// These are explicit interface implementations, reachable only through an
        /// IGetUnifiedSchema reference. Each overload casts this to the interface to reach the next
        /// one.
        /// </summary>
        DataTable IGetUnifiedSchema.GetSchema()
        {
            return (this as IGetUnifiedSchema).GetSchema("tables");
        }

        DataTable IGetUnifiedSchema.GetSchema(string collectionName)
        {
            return (this as IGetUnifiedSchema).GetSchema(collectionName, null);
        }

        DataTable IGetUnifiedSchema.GetSchema(string collectionName, string[] restrictionValues)
        {
            // A fresh unifier is created on every call, and this connection is passed in for it to
            // query.
            var unifier = new OracleSchemaUnifier();
            return unifier.UnifySchema(this, collectionName, restrictionValues);
        }
    }
}
