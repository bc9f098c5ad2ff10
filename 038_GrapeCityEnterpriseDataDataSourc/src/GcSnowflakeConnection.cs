/*
 * Wraps a Snowflake connection for the shared data-source layer: it creates the inner connection
 * and the matching command wrapper, lists databases, and answers schema requests. GetDatabases
 * opens the connection when it is not already open, then reads the result of a "show databases"
 * query. Every GetSchema overload, public or interface, ends in the three-argument interface
 * method, which hands the underlying connection to SnowflakeSchemaUnifier.
 */
using Snowflake.Data.Client;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using GrapeCity.Data.DataSource.Common.Abstraction;
using GrapeCity.Data.DataSource.Common.Abstraction.Wrappers;
using GrapeCity.Enterprise.Data.DataSource.Common.Provider;
using GrapeCity.Enterprise.Data.DataSource.Common.Schema;
using GrapeCity.Enterprise.Data.DataSource.Snowflake.Internal;

namespace GrapeCity.Enterprise.Data.DataSource.Snowflake
{
    [ProviderInfoAttribute(typeof(SnowflakeProviderInfo))]
    public class GcSnowflakeConnection : DbConnectionWrap<SnowflakeDbConnection, SnowflakeDbCommand, SnowflakeDbParameter>,
        IGetUnifiedSchema, IGetDatabases
    {
        public GcSnowflakeConnection() : base() { }
        public GcSnowflakeConnection(string connectionString) : base(connectionString) { }

        public string[] GetDatabases()
        {
            List<string> dbNames = new List<string>();

            if (this.State != ConnectionState.Open)
            {
                this.Open();
            }

            DbCommand dbCommand = this.UnderlyingConnection.CreateCommand();
            dbCommand.CommandText = "show databases";

            var reader = dbCommand.ExecuteReader();
            // The reader is loaded into a DataTable so the rows can be walked in one pass. The
            // table is disposed once the names have been copied out.
            using (DataTable schemata = new DataTable())
            {
                schemata.Load(reader);
                foreach (var item in schemata.Rows)
                {
                    // Only the second column (index 1) of each row is kept, converted to text with
                    // ToString.
                    dbNames.Add((item as DataRow).ItemArray[1].ToString());
                }
            }

            return dbNames.ToArray();
        }
        protected override DbCommandWrap<SnowflakeDbConnection, SnowflakeDbCommand, SnowflakeDbParameter> CreateDbCommandWrap()
        {
            return new GcSnowflakeCommand(this);
        }
        protected override SnowflakeDbConnection CreateInnerConnection()
        {
            return new SnowflakeDbConnection();
        }
        protected override SnowflakeDbConnection CreateInnerConnection(string connectionString)
        {
            return new SnowflakeDbConnection() { ConnectionString = connectionString };
        }
        /// <summary>
        /// The public overrides cast to the interface, so the explicit implementations below hold
        /// all of the schema logic.
        /// </summary>
        public override DataTable GetSchema()
        {
            return ((IGetUnifiedSchema)this).GetSchema();
        }
        public override DataTable GetSchema(string collectionName)
        {
            return ((IGetUnifiedSchema)this).GetSchema(collectionName);
        }
        public override DataTable GetSchema(string collectionName, string[] restrictionValues)
        {
            return ((IGetUnifiedSchema)this).GetSchema(collectionName, restrictionValues);
        }
        DataTable IGetUnifiedSchema.GetSchema()
        {
            // When no collection is named, "tables" is assumed. GetSchema() therefore ends up as
            // UnifySchema(connection, "tables", null).
            return ((IGetUnifiedSchema)this).GetSchema("tables");
        }
        DataTable IGetUnifiedSchema.GetSchema(string collectionName)
        {
            // A missing restriction list is passed on as null, not as an empty array.
            return ((IGetUnifiedSchema)this).GetSchema(collectionName, null);
        }
        DataTable IGetUnifiedSchema.GetSchema(string collectionName, string[] restrictionValues)
        {
            return new SnowflakeSchemaUnifier().UnifySchema(this.UnderlyingConnection, collectionName, restrictionValues);
        }
    }
}
