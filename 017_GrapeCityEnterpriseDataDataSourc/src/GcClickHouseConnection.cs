/*
 * Wraps a ClickHouse ADO.NET connection for the generic data-source layer. It supplies
 * GcClickHouseCommand wrappers bound to this connection and lists the server's databases. Schema
 * requests go to ClickHouseSchemaUnifier, and the inner connection is closed on dispose.
 * GetDatabases opens the connection itself when needed, so callers need not open it first.
 */
using ClickHouse.Client.ADO;
using ClickHouse.Client.ADO.Parameters;
using ClickHouse.Client.ADO.Readers;
using GrapeCity.Data.DataSource.Common.Abstraction;
using GrapeCity.Data.DataSource.Common.Abstraction.Wrappers;
using GrapeCity.Enterprise.Data.DataSource.Common.Provider;
using GrapeCity.Enterprise.Data.DataSource.Common.Schema;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;

namespace GrapeCity.Enterprise.Data.DataSource.ClickHouse
{
    [ProviderInfoAttribute(typeof(ClickHouseProviderInfo))]
    public class GcClickHouseConnection : DbConnectionWrap<ClickHouseConnection, ClickHouseCommand, ClickHouseDbParameter>, IGetUnifiedSchema,IGetDatabases
    {
        public GcClickHouseConnection(){}
        public GcClickHouseConnection(string connectionString):base(connectionString) { }

        /// <summary>
        /// Runs "show databases" on the inner connection and collects the first column of each row
        /// as text. The connection is left open afterwards.
        /// </summary>
        public string[] GetDatabases()
        {
            var dbs=new List<string>();
            // Any state other than Open triggers Open, not only Closed.
            if(this.State!= ConnectionState.Open)
                this.Open();
            using (var cmd=UnderlyingConnection.CreateCommand())
            {
                cmd.CommandText="show databases";
                using (var reader=cmd.ExecuteReader())
                {
                    while(reader.Read())
                        dbs.Add(reader[0].ToString());
                }
            }
            return dbs.ToArray();
        }
        /// <summary>
        /// Passing this wrapper lets the command's parameters and readers go through the
        /// ClickHouse-specific overrides.
        /// </summary>
        protected override DbCommandWrap<ClickHouseConnection, ClickHouseCommand, ClickHouseDbParameter> CreateDbCommandWrap() => new GcClickHouseCommand(this);
        protected override ClickHouseConnection CreateInnerConnection() => new ClickHouseConnection();
        protected override ClickHouseConnection CreateInnerConnection(string connectionString) => new ClickHouseConnection(connectionString);

        public override bool EnableReaderCache => true;

        /// <summary>
        /// The no-argument overload defaults to the "tables" collection. The one-argument overload
        /// passes null restrictions, so all three overloads end in UnifySchema.
        /// </summary>
        DataTable IGetUnifiedSchema.GetSchema() => ((IGetUnifiedSchema)this).GetSchema("tables");
        DataTable IGetUnifiedSchema.GetSchema(string collectionName) => ((IGetUnifiedSchema)this).GetSchema(collectionName, null);
        DataTable IGetUnifiedSchema.GetSchema(string collectionName, string[] restrictionValues) => new ClickHouseSchemaUnifier().UnifySchema(this ,collectionName, restrictionValues);

        protected override void Dispose(bool disposing)
        {
            // The inner connection is closed only when it is not already closed. Any exception
            // from Close is swallowed, so dispose never throws from this step.
            if(UnderlyingConnection!=null && UnderlyingConnection.State!=ConnectionState.Closed)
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
