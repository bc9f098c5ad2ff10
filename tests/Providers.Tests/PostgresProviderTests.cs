using System;
using System.Data;
using System.Linq;
using GrapeCity.Enterprise.Data.DataSource.Common.Schema;
using GrapeCity.Enterprise.Data.DataSource.Postgres;
using GrapeCity.Enterprise.Data.DataSource.Postgres.Internal;
using Xunit;

namespace Providers.Tests
{
    /// <summary>
    /// The PostgreSQL provider's foreign keys and preview SQL.
    /// </summary>
    public class PostgresProviderTests
    {
        [Fact]
        public void TwoColumnForeignKeyPairsEachColumnWithItsReferencedColumn()
        {
            var db = "prov_" + Guid.NewGuid().ToString("N").Substring(0, 12);
            const string server = "Host=127.0.0.1;Port=5432;Username=postgres;Password=postgres";
            using (var admin = new Npgsql.NpgsqlConnection(server + ";Database=postgres"))
            {
                admin.Open();
                using var create = admin.CreateCommand();
                create.CommandText = $"create database {db}";
                create.ExecuteNonQuery();
            }
            try
            {
                using var conn = new GcPostgresConnection($"{server};Database={db}");
                conn.Open();
                using (var cmd = conn.CreateCommand())
                {
                    cmd.CommandText = "create table parts(a int, b int, primary key(a, b)); create table uses(x int, y int, foreign key (x, y) references parts(a, b))";
                    cmd.ExecuteNonQuery();
                }

                var keys = ((IGetUnifiedSchema)conn).GetSchema("foreignkeys", new[] { null, "public", "uses", null });

                Assert.Equal(new[] { "x-a", "y-b" }, keys.Rows.Cast<DataRow>().Select(r => $"{r["Column"]}-{r["ReferencedColumn"]}").OrderBy(s => s));
            }
            finally
            {
                Npgsql.NpgsqlConnection.ClearAllPools();
                using var admin = new Npgsql.NpgsqlConnection(server + ";Database=postgres");
                admin.Open();
                using var drop = admin.CreateCommand();
                drop.CommandText = $"drop database if exists {db} with (force)";
                drop.ExecuteNonQuery();
            }
        }

        [Fact]
        public void PreviewOfAQueryWhoseOffsetIsInASubqueryCapsTheOuterQuery()
        {
            const string sql = "select * from (select * from t offset 10) s join u on u.id = s.id";
            Assert.Equal($"select * from ({sql}) TMP limit 100", new PostgresProviderInfo().FuncGetPreviewSql(sql, 100).Single());
        }
    }
}
