using System;
using System.Collections.Generic;
using System.Globalization;
using GrapeCity.Enterprise.Data.DataExtraction.Adapter.MySql;
using GrapeCity.Enterprise.Data.DataExtraction.Adapter.MySql.Extract;
using MySqlConnector;
using Xunit;

namespace DataExtraction.Tests
{
    /// <summary>
    /// The MySQL extraction adapter (074) and the adapter base (077).
    /// </summary>
    public class MySqlExtractionAdapterTests
    {
        private const string MyServer = "Server=127.0.0.1;Port=3306;User ID=root;Password=root";

        private static string UniqueName() => "m74_" + Guid.NewGuid().ToString("N").Substring(0, 12);

        private static void Exec(MySqlConnection connection, string sql)
        {
            using var cmd = connection.CreateCommand();
            cmd.CommandText = sql;
            cmd.ExecuteNonQuery();
        }

        private static ExtractionTests.ImportingTableOf Source(MySqlConnection connection, string sql)
        {
            var cmd = connection.CreateCommand();
            cmd.CommandText = sql;
            return new ExtractionTests.ImportingTableOf("items", cmd.ExecuteReader());
        }

        /// <summary>Rows of the one extracted table, read straight from the extraction database.</summary>
        private static List<object[]> ExtractedRows(string target)
        {
            using var connection = new MySqlConnection(target);
            connection.Open();
            string table;
            using (var cmd = connection.CreateCommand())
            {
                cmd.CommandText = $"select {MySqlExtractor.MappingTableColumn_DatabaseTableName} from {MySqlExtractor.QuoteIdentifier(MySqlExtractor.MappingTableName)}";
                table = (string)cmd.ExecuteScalar();
            }
            var rows = new List<object[]>();
            using (var cmd = connection.CreateCommand())
            {
                cmd.CommandText = $"select * from {MySqlExtractor.QuoteIdentifier(table)}";
                using var reader = cmd.ExecuteReader();
                while (reader.Read())
                {
                    var row = new object[reader.FieldCount];
                    reader.GetValues(row);
                    rows.Add(row);
                }
            }
            return rows;
        }

        private static void WithDatabase(Action<string> test)
        {
            var db = UniqueName();
            using (var admin = new MySqlConnection(MyServer)) { admin.Open(); Exec(admin, $"create database {db}"); }
            try
            {
                test($"{MyServer};Database={db}");
            }
            finally
            {
                using var admin = new MySqlConnection(MyServer);
                admin.Open();
                Exec(admin, $"drop database if exists {db}");
            }
        }

        [Fact]
        public void Bulk_extraction_keeps_text_with_tabs_newlines_and_backslashes()
        {
            WithDatabase(target =>
            {
                using (var source = new MySqlConnection(target))
                {
                    source.Open();
                    Exec(source, "create table src(id int, name varchar(40)); insert into src values (1, 'a\\tb'), (2, 'line1\\nline2'), (3, 'C:\\\\temp')");
                    new MySqlExtractor(null).ExtractData(target, "ds1", 1, new[] { Source(source, "select id, name from src order by id") });
                }

                var rows = ExtractedRows(target);
                Assert.Equal(new object[] { "a\tb", "line1\nline2", "C:\\temp" }, rows.ConvertAll(r => r[1]));
            });
        }

        [Fact]
        public void Dropping_a_data_source_keeps_the_data_of_an_id_it_is_a_prefix_of()
        {
            WithDatabase(target =>
            {
                using (var source = new MySqlConnection(target))
                {
                    source.Open();
                    Exec(source, "create table src(id int); insert into src values (1)");
                    new MySqlExtractor(null).ExtractData(target, "ds1", 1, new[] { Source(source, "select id from src") });
                    new MySqlExtractor(null).ExtractData(target, "ds12", 1, new[] { Source(source, "select id from src") });
                }

                new MySqlExtractor(null).DropExtractedData(target, "ds1");
                Assert.Single(ExtractedRows(target));
            });
        }

        [Fact]
        public void Unsigned_bigint_values_above_the_signed_range_are_extracted_unchanged()
        {
            WithDatabase(target =>
            {
                using (var source = new MySqlConnection(target))
                {
                    source.Open();
                    Exec(source, "create table src(id bigint unsigned); insert into src values (18446744073709551615)");
                    new MySqlExtractor(null).ExtractData(target, "ds1", 1, new[] { Source(source, "select id from src") });
                }

                Assert.Equal(18446744073709551615UL, Convert.ToUInt64(ExtractedRows(target)[0][0]));
            });
        }

        [Fact]
        public void A_user_without_file_privilege_appends_numbers_under_a_comma_culture()
        {
            WithDatabase(target =>
            {
                var db = new MySqlConnectionStringBuilder(target).Database;
                var user = UniqueName();
                using (var admin = new MySqlConnection(MyServer))
                {
                    admin.Open();
                    Exec(admin, $"create user '{user}'@'%' identified by 'pw'; grant all on {db}.* to '{user}'@'%'");
                }
                var userTarget = $"Server=127.0.0.1;Port=3306;User ID={user};Password=pw;Database={db}";
                var culture = CultureInfo.CurrentCulture;
                try
                {
                    CultureInfo.CurrentCulture = new CultureInfo("de-DE");
                    var extractor = new MySqlExtractor(null);
                    using (var source = new MySqlConnection(userTarget))
                    {
                        source.Open();
                        extractor.ExtractData(userTarget, "ds1", 1, new[] { Source(source, "select cast(1.5 as double) as id, 'one' as name") });
                    }
                    using (var source = new MySqlConnection(userTarget))
                    {
                        source.Open();
                        extractor.AppendData(userTarget, "ds1", 1, new[] { Source(source, "select cast(2.25 as double) as id, 'two' as name") });
                    }
                }
                finally
                {
                    CultureInfo.CurrentCulture = culture;
                    using var admin = new MySqlConnection(MyServer);
                    admin.Open();
                    Exec(admin, $"drop user if exists '{user}'@'%'");
                }

                var rows = ExtractedRows(target);
                Assert.Equal(new[] { 1.5, 2.25 }, rows.ConvertAll(r => Convert.ToDouble(r[0])));
                Assert.Equal(new object[] { "one", "two" }, rows.ConvertAll(r => r[1]));
            });
        }

        [Fact]
        public void Bulk_extraction_writes_numbers_the_same_under_a_comma_culture()
        {
            WithDatabase(target =>
            {
                var culture = CultureInfo.CurrentCulture;
                try
                {
                    CultureInfo.CurrentCulture = new CultureInfo("de-DE");
                    using var source = new MySqlConnection(target);
                    source.Open();
                    new MySqlExtractor(null).ExtractData(target, "ds1", 1, new[] { Source(source, "select cast(1.5 as double) as id") });
                }
                finally
                {
                    CultureInfo.CurrentCulture = culture;
                }

                Assert.Equal(1.5, Convert.ToDouble(ExtractedRows(target)[0][0]));
            });
        }

        [Fact]
        public void The_connection_string_of_an_adapter_connection_can_be_set_again()
        {
            WithDatabase(target =>
            {
                using var adapter = new GcMySqlAdapterConnection($"TablePrefix=ds1V1;{target}");
                adapter.ConnectionString = $"TablePrefix=ds1V2;{target}";
                Assert.Equal($"TablePrefix=ds1V2;{target}", adapter.ConnectionString);
            });
        }
    }
}
