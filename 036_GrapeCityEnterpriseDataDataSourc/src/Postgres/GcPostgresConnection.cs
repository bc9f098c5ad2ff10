/*
 * Wraps an NpgsqlConnection, hands out GcPostgresCommand wrappers bound to itself, and adds
 * database listing and unified schema lookup. The three IGetUnifiedSchema overloads chain
 * downward: no arguments means the "tables" collection, and no restrictions means null. The
 * three-argument form does the work through PostgresSchemaUnifier. Because the shorter forms call
 * through an interface cast, a subclass that redeclares the interface only needs to replace the
 * three-argument form.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using GrapeCity.Data.DataSource.Common.Abstraction.Wrappers;
using GrapeCity.Enterprise.Data.DataSource.Common.Provider;
using GrapeCity.Enterprise.Data.DataSource.Common.Schema;
using GrapeCity.Enterprise.Data.DataSource.Postgres.Internal;
using Npgsql;

namespace GrapeCity.Enterprise.Data.DataSource.Postgres
{
    [ProviderInfoAttribute(typeof(PostgresProviderInfo))]
    public class GcPostgresConnection : DbConnectionWrap<NpgsqlConnection, NpgsqlCommand, NpgsqlParameter>, IGetUnifiedSchema, IGetDatabases
    {
        public GcPostgresConnection()
            : base()
        { }

        public GcPostgresConnection(string connectionString)
            : base(connectionString)
        { }

        public string[] GetDatabases()
        {
            List<string> databases = new List<string>();
            // Any state other than Open triggers Open(), and the connection is left open
            // afterwards.
            if (State != ConnectionState.Open)
            {
                Open();
            }
            var schema = GetSchema("Databases");
            foreach(var database in schema.Rows)
            {
                // Only the first column of each row in the "Databases" collection is kept, as a
                // string.
                databases.Add((database as DataRow).ItemArray[0].ToString());
            }
            return databases.ToArray();
        }
        protected override DbCommandWrap<NpgsqlConnection, NpgsqlCommand, NpgsqlParameter> CreateDbCommandWrap()
            => new GcPostgresCommand(this);

        protected override NpgsqlConnection CreateInnerConnection()
            => new NpgsqlConnection();

        protected override NpgsqlConnection CreateInnerConnection(string connectionString)
            => new NpgsqlConnection(connectionString);

        System.Data.DataTable IGetUnifiedSchema.GetSchema()
        {
            // The cast goes through the interface, so a subclass re-implementation of the
            // overloads is reached rather than this class's own.
            return ((IGetUnifiedSchema)this).GetSchema("tables");
        }

        System.Data.DataTable IGetUnifiedSchema.GetSchema(string collectionName)
        {
            return ((IGetUnifiedSchema)this).GetSchema(collectionName, null);
        }

        System.Data.DataTable IGetUnifiedSchema.GetSchema(string collectionName, string[] restrictionValues)
        {
            return new PostgresSchemaUnifier().UnifySchema(this, collectionName, restrictionValues);
        }
    }
}
