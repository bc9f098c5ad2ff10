/*
 * Connection wrapper over MySqlConnection that hands out GcMySqlCommand commands, lists database
 * names and serves the unified schema interface through MySqlSchemaUnifier.
 */
using GrapeCity.Data.DataSource.Common.Abstraction;
using GrapeCity.Data.DataSource.Common.Abstraction.Wrappers;
using GrapeCity.Enterprise.Data.DataSource.Common.Schema;
using GrapeCity.Enterprise.Data.DataSource.Common.Provider;
using MySqlConnector;
using System.Collections.Generic;
using System.Data;
using GrapeCity.Enterprise.Data.DataSource.MySql.Internal;

namespace GrapeCity.Enterprise.Data.DataSource.MySql
{
    [Common.Provider.ProviderInfoAttribute(typeof(Internal.MySqlProviderInfo))]
    public class GcMySqlConnection : DbConnectionWrap<MySqlConnection, MySqlCommand, MySqlParameter>, IGetUnifiedSchema, IGetDatabases
    {
        public GcMySqlConnection() : base() { }
        public GcMySqlConnection(string connectionString) : base(connectionString) { }

        /// <summary>
        /// Opens the connection when it is not open and leaves it open afterward. Names come from
        /// the second column of each row in the Databases schema collection. This GetSchema call
        /// resolves to the class's own method, not the explicit IGetUnifiedSchema one.
        /// </summary>
        public string[] GetDatabases()
        {
            List<string> dbs = new List<string>();
            if (this.State != ConnectionState.Open)
                this.Open();
            foreach (var item in this.GetSchema("Databases").Rows)
            {
                dbs.Add((item as DataRow).ItemArray[1].ToString());
            }
            return dbs.ToArray();
        }

        protected override DbCommandWrap<MySqlConnection, MySqlCommand, MySqlParameter> CreateDbCommandWrap()
        {
            return new GcMySqlCommand(this);
        }

        protected override MySqlConnection CreateInnerConnection()
        {
            return new MySqlConnection();
        }

        protected override MySqlConnection CreateInnerConnection(string connectionString)
        {
            return new MySqlConnection(connectionString);
        }

        /// <summary>
        /// With no collection name the unified schema defaults to "tables", and a name alone passes
        /// null restrictions.
        /// </summary>
        DataTable IGetUnifiedSchema.GetSchema() => (this as IGetUnifiedSchema).GetSchema("tables");

        DataTable IGetUnifiedSchema.GetSchema(string collectionName) => (this as IGetUnifiedSchema).GetSchema(collectionName, null);

        DataTable IGetUnifiedSchema.GetSchema(string collectionName, string[] restrictionValues)
            => new MySqlSchemaUnifier().UnifySchema(this, collectionName, restrictionValues);

    }
}
