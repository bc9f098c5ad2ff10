using System;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Linq;
using GrapeCity.Enterprise.Data.DataSource.Common.Parameter;
using GrapeCity.Enterprise.Data.DataSource.Common.Provider;
using GrapeCity.Enterprise.Data.DataSource.Common.Schema;
using GrapeCity.Enterprise.Data.DataSource.MySql;
using GrapeCity.Enterprise.Data.DataSource.ODBC;
using GrapeCity.Enterprise.Data.DataSource.Postgres;
using GrapeCity.Enterprise.Data.DataSource.Postgres.Internal;
using GrapeCity.Enterprise.Data.DataSource.SQLite;
using Xunit;

namespace Providers.Tests
{
    /// <summary>
    /// The four providers with a server or driver here: each connects, lists its tables and
    /// columns, runs a query with a parameter on data the test made, and fails on a bad login with
    /// its driver's own error.
    /// </summary>
    public class RelationalProviderTests
    {
        private static string UniqueName() => "prov_" + Guid.NewGuid().ToString("N").Substring(0, 12);

        private static void Exec(DbConnection connection, string sql)
        {
            using var cmd = connection.CreateCommand();
            cmd.CommandText = sql;
            cmd.ExecuteNonQuery();
        }

        /// <summary>Lists tables and the columns of "items", then reads the row with id 2 through a parameter.</summary>
        private static void ListAndQuery(DbConnection connection, string schema, string quotedTable)
        {
            var unified = (IGetUnifiedSchema)connection;
            var tables = unified.GetSchema("tables");
            Assert.Contains(tables.Rows.Cast<DataRow>(), r => (string)r["TableName"] == "items");
            var columns = unified.GetSchema("columns", new[] { null, schema, "items", null });
            Assert.Equal(new[] { "id", "name" }, columns.Rows.Cast<DataRow>().Select(r => (string)r["ColumnName"]));
            Assert.Equal(typeof(string), columns.Rows[1]["DataType"]);

            // The preview a user sees first: the provider's own table preview SQL, one row.
            var info = ((ProviderInfoAttributeAttribute)Attribute.GetCustomAttribute(connection.GetType(), typeof(ProviderInfoAttributeAttribute))).ProviderInfo;
            using (var preview = connection.CreateCommand())
            {
                preview.CommandText = info.FuncGetTablePreviewSql(schema, "items", 1, connection)[0];
                using var rows = preview.ExecuteReader();
                Assert.True(rows.Read());
                Assert.False(rows.Read());
            }

            using var cmd = connection.CreateCommand();
            cmd.CommandText = $"select name from {quotedTable} where id = @id";
            cmd.Parameters.Add(new GCDbParameter("@id", 2));
            using var reader = cmd.ExecuteReader();
            Assert.True(reader.Read());
            Assert.Equal("two", reader.GetValue(0));
            Assert.False(reader.Read());
        }

        [Fact]
        public void Postgres_lists_schema_and_runs_parameterised_query()
        {
            var db = UniqueName();
            const string server = "Host=127.0.0.1;Port=5432;Username=postgres;Password=postgres";
            using (var admin = new Npgsql.NpgsqlConnection(server + ";Database=postgres"))
            {
                admin.Open();
                Exec(admin, $"create database {db}");
            }
            try
            {
                using (var conn = new GcPostgresConnection($"{server};Database={db}"))
                {
                    conn.Open();
                    Exec(conn, "create table items(id int primary key, name varchar(20) not null); insert into items values (1,'one'),(2,'two')");
                    ListAndQuery(conn, "public", "\"public\".\"items\"");
                    Assert.Contains(db, conn.GetDatabases());
                    var unique = ((IGetUnifiedSchema)conn).GetSchema("uniquecolumns", new[] { null, "public", "items", null });
                    Assert.Equal("id", unique.Rows.Cast<DataRow>().Single()["Column"]);
                }
                var bad = new GcPostgresConnection(server.Replace("Password=postgres", "Password=wrong") + ";Database=" + db);
                Assert.Throws<Npgsql.PostgresException>(() => bad.Open());
            }
            finally
            {
                Npgsql.NpgsqlConnection.ClearAllPools();
                using var admin = new Npgsql.NpgsqlConnection(server + ";Database=postgres");
                admin.Open();
                Exec(admin, $"drop database if exists {db} with (force)");
            }
        }

        [Theory]
        [InlineData("select * from t limit 500 offset 20", "select * from t limit 100 offset 20")]
        [InlineData("select * from t limit 50;", "select * from t limit 50")]
        [InlineData("select * from t offset 10", "select * from t limit 100 offset 10")]
        [InlineData("select * from t limit x", "select * from (select * from t limit x) TMP limit 100")]
        [InlineData("select 1 union select 2 limit 5", "select * from (select 1 union select 2 limit 5) TMP limit 100")]
        [InlineData("select * from t", "select * from t limit 100")]
        public void Postgres_preview_sql_caps_rows_at_the_smaller_limit(string sql, string expected)
        {
            Assert.Equal(expected, new PostgresProviderInfo().FuncGetPreviewSql(sql, 100).Single());
        }

        [Fact]
        public void MySql_lists_schema_and_runs_parameterised_query_on_MariaDB()
        {
            var db = UniqueName();
            const string server = "Server=127.0.0.1;Port=3306;User ID=root;Password=root";
            using (var admin = new MySqlConnector.MySqlConnection(server))
            {
                admin.Open();
                Exec(admin, $"create database {db}");
            }
            try
            {
                using (var conn = new GcMySqlConnection($"{server};Database={db}"))
                {
                    conn.Open();
                    Exec(conn, "create table items(id int unsigned primary key, name varchar(20) not null, flag tinyint(1), made date); insert into items values (1,'one',1,'2024-01-02'),(2,'two',0,null)");
                    var unified = (IGetUnifiedSchema)conn;
                    var columns = unified.GetSchema("columns", new[] { null, db, "items", null });
                    Assert.Equal(new[] { typeof(uint), typeof(string), typeof(bool), typeof(DateTime) }, columns.Rows.Cast<DataRow>().Select(r => (Type)r["DataType"]));
                    Assert.Equal("Date", columns.Rows[3]["TypeSupplement"]);
                    Assert.Equal(new[] { true, true, false, false }, columns.Rows.Cast<DataRow>().Select(r => (bool)r["NotNull"]));
                    Assert.Equal("items", unified.GetSchema("tables").Rows.Cast<DataRow>().Single()["TableName"]);
                    Assert.Contains(db, conn.GetDatabases());

                    using var cmd = conn.CreateCommand();
                    cmd.CommandText = "select name, made from `items` where id in (@ids) order by id";
                    cmd.Parameters.Add(new GCDbParameter("@ids", new[] { 1, 2 }));
                    using var reader = cmd.ExecuteReader();
                    Assert.True(reader.Read());
                    Assert.Equal(new DateTime(2024, 1, 2), reader.GetValue(1));
                    Assert.True(reader.Read());
                    Assert.Equal("two", reader.GetValue(0));
                    Assert.Equal(DBNull.Value, reader.GetValue(1));
                }
                var bad = new GcMySqlConnection(server.Replace("Password=root", "Password=wrong"));
                Assert.Throws<MySqlConnector.MySqlException>(() => bad.Open());
            }
            finally
            {
                MySqlConnector.MySqlConnection.ClearAllPools();
                using var admin = new MySqlConnector.MySqlConnection(server);
                admin.Open();
                Exec(admin, $"drop database if exists {db}");
            }
        }

        [Fact]
        public void Sqlite_lists_schema_and_runs_parameterised_query_on_a_file()
        {
            var file = Path.Combine(Path.GetTempPath(), UniqueName() + ".db");
            try
            {
                using (var conn = new GcSqliteConnection($"Data Source={file}"))
                {
                    Assert.False(conn.Exists());
                    conn.Open();
                    Exec(conn, "create table items(id integer primary key, name text not null); insert into items values (1,'one'),(2,'two')");
                    ListAndQuery(conn, null, "\"items\"");
                    Assert.True(conn.Exists());
                }
                var bad = new GcSqliteConnection($"Data Source={file}.missing;FailIfMissing=True");
                Assert.Throws<System.Data.SQLite.SQLiteException>(() => bad.Open());
            }
            finally
            {
                System.Data.SQLite.SQLiteConnection.ClearAllPools();
                File.Delete(file);
            }
        }

        /// <summary>Needs unixODBC with the SQLite3 driver registered (.ci/odbc).</summary>
        [Fact]
        public void Odbc_lists_schema_and_runs_parameterised_query_through_the_sqlite_driver()
        {
            var file = Path.Combine(Path.GetTempPath(), UniqueName() + ".db");
            try
            {
                using (var conn = new GcOdbcConnection($"Driver=SQLite3;Database={file}"))
                {
                    conn.Open();
                    Exec(conn, "create table items(id integer primary key, name varchar(20) not null)");
                    Exec(conn, "insert into items values (1,'one'),(2,'two')");
                    ListAndQuery(conn, null, "items");
                }
                var bad = new GcOdbcConnection("Driver=NoSuchDriver;Database=x");
                Assert.Throws<System.Data.Odbc.OdbcException>(() => bad.Open());
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
