using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using GrapeCity.Enterprise.Data.DataSource.ClickHouse;
using GrapeCity.Enterprise.Data.DataSource.Common.Parameter;
using GrapeCity.Enterprise.Data.DataSource.Hana.Internal;
using GrapeCity.Enterprise.Data.DataSource.MonetDB;
using GrapeCity.Enterprise.Data.DataSource.MonetDB.Client;
using GrapeCity.Enterprise.Data.DataSource.Oracle;
using GrapeCity.Enterprise.Data.DataSource.Oracle.Internal;
using GrapeCity.Enterprise.Data.DataSource.Snowflake.Internal;
using GrapeCity.Enterprise.Data.DataSource.SqlServer;
using GrapeCity.Enterprise.Data.DataSource.SqlServer.Internal;
using Xunit;

namespace Providers.Tests
{
    /// <summary>
    /// Providers whose server is not here: their SQL dialect and type mapping, and a refused
    /// connection giving the driver's own error.
    /// </summary>
    public class ServerlessProviderTests
    {
        [Fact]
        public void SqlServer_preview_sql_type_mapping_and_refused_connection()
        {
            var info = new SqlProviderInfo();
            Assert.Equal("select top(10)* from (select a from t) TMP", info.FuncGetPreviewSql("select a from t", 10).Single());
            Assert.Equal(new[] { "select top(5) * from [dbo].[Sales]", "select * from [dbo].[Sales] order by 1 offset 0 rows fetch next 5 rows only" },
                info.FuncGetTablePreviewSql("dbo", "Sales", 5, null));
            Assert.Equal(typeof(string), SqlServerDataTypeMappings.FindMapping("sys.NVARCHAR").ClrType);
            Assert.Equal(typeof(object), SqlServerDataTypeMappings.FindMapping("no_such_type").ClrType);

            var conn = new GcSqlConnection("Server=127.0.0.1,1;User ID=sa;Password=x;Connect Timeout=2;Encrypt=false");
            Assert.Throws<Microsoft.Data.SqlClient.SqlException>(() => conn.Open());
        }

        [Fact]
        public void Oracle_preview_sql_type_mapping_and_refused_connection()
        {
            var info = new OracleProviderInfo();
            Assert.Equal("\"S\".\"a\"\"b\"", info.FuncQuoteTableName("S", "a\"b", null));
            Assert.Equal("select * from (select a from t) where ROWNUM<=10", info.FuncGetPreviewSql("select a from t", 10)[0]);
            Assert.Equal((":p", "p"), info.FuncQuoteParameter("p"));
            Assert.Equal(typeof(DateTime), OracleDataTypeMappings.FindMappingForShemaType("TIMESTAMP(6) WITH TIME ZONE").ClrType);
            Assert.Equal(typeof(string), OracleDataTypeMappings.FindMapping("CLOB").ClrType);

            var conn = new GcOracleConnection("Data Source=127.0.0.1:1/none;User Id=a;Password=b;Connection Timeout=3");
            Assert.Throws<Oracle.ManagedDataAccess.Client.OracleException>(() => conn.Open());
        }

        [Fact]
        public void Snowflake_and_Hana_quote_names_and_map_types()
        {
            var snowflake = new SnowflakeProviderInfo();
            Assert.Equal("\"DB\".\"a\"\"b\"", snowflake.FuncQuoteTableName("DB", "a\"b", null));
            Assert.Equal("select * from \"T\" limit 7", snowflake.FuncGetTablePreviewSql(null, "T", 7, null).Single());
            Assert.Equal(typeof(decimal), SnowflakeDataTypeMappings.FindMapping("FIXED").ClrType);

            var hana = new HanaProviderInfo();
            Assert.Equal("select top 10 * from (select a from t) TMP", hana.FuncGetPreviewSql("select a from t", 10).Single());
            Assert.Equal("\"S\".\"T\"", hana.FuncQuoteTableName("S", "T", null));
            Assert.Equal(typeof(decimal), HanaDataTypeMappings.FindMapping("DECIMAL").ClrType);
        }

        [Fact]
        public void ClickHouse_typed_parameter_placeholders_and_type_mapping()
        {
            Assert.Equal(typeof(string), ClickHouseDataTypeMappings.FindMapping("LowCardinality(Nullable(String))").ClrType);
            Assert.Equal(typeof(DateTime), ClickHouseDataTypeMappings.FindMapping("DateTime64(3)").ClrType);
            Assert.Equal(typeof(uint), ClickHouseDataTypeMappings.FindMapping("UInt32").ClrType);

            // Parameters become {name:Type} placeholders before the query is sent; nothing listens
            // on the port, so the send itself fails.
            using var conn = new GcClickHouseConnection("Host=127.0.0.1;Port=1;Username=default;Password=");
            using var cmd = (GcClickHouseCommand)conn.CreateCommand();
            cmd.CommandText = "select * from t where d = @d and n = @n";
            cmd.Parameters.Add(new GCDbParameter("@d", new DateTime(2024, 1, 2)));
            cmd.Parameters.Add(new GCDbParameter("@n", "x"));
            Assert.ThrowsAny<Exception>(() => cmd.ExecuteReader());
            Assert.Equal("select * from t where d = {d:Date} and n = {n:String}", cmd.UnderlyingCommand.CommandText);
        }

        /// <summary>
        /// Plays a MonetDB server on loopback: the client frames its messages in MAPI blocks, logs
        /// in with a salted SHA512 hash, sets the reply size, substitutes the parameters into the
        /// query and reads typed values from the tuple lines.
        /// </summary>
        [Fact]
        public async Task MonetDB_client_logs_in_and_reads_a_result_over_MAPI()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            var received = new System.Collections.Generic.List<string>();
            var server = Task.Run(() =>
            {
                using var client = listener.AcceptTcpClient();
                var stream = client.GetStream();
                WriteMessage(stream, "salt123:merovingian:9:RIPEMD160,SHA512,SHA256,MD5:LIT:SHA512:\n");
                received.Add(ReadMessage(stream));
                WriteMessage(stream, "");
                received.Add(ReadMessage(stream));
                WriteMessage(stream, "");
                received.Add(ReadMessage(stream));
                WriteMessage(stream, "&1 0 2 3 2\n% sys.items,\tsys.items,\tsys.items # table_name\n% id,\tname,\tmade # name\n"
                    + "% int,\tvarchar,\tdate # type\n% 1,\t5,\t10 # length\n[ 1,\t\"o'ne\",\t2024-01-02\t]\n[ 2,\t\"t\\\"w\\to\",\tNULL\t]\n");
            });

            using (var conn = new GcMonetDBConnection($"host=127.0.0.1;port={port};username=monetdb;password=monetdb;database=demo"))
            {
                conn.Open();
                using var cmd = conn.CreateCommand();
                cmd.CommandText = "select id, name, made from \"sys\".\"items\" where id > @id and name <> @name";
                cmd.Parameters.Add(new GCDbParameter("@id", 0));
                cmd.Parameters.Add(new GCDbParameter("@name", "a'b"));
                using var reader = cmd.ExecuteReader();
                Assert.Equal(typeof(DateTime), reader.GetFieldType(2));
                Assert.True(reader.Read());
                Assert.Equal(new object[] { 1, "o'ne", new DateTime(2024, 1, 2) }, new[] { reader.GetValue(0), reader.GetValue(1), reader.GetValue(2) });
                Assert.True(reader.Read());
                Assert.Equal("t\"w\to", reader.GetValue(1));
                Assert.Equal(DBNull.Value, reader.GetValue(2));
                Assert.False(reader.Read());
            }
            await server;
            listener.Stop();

            Assert.Matches("^LIT:monetdb:\\{SHA512\\}[0-9a-f]{128}:sql:demo:$", received[0]);
            Assert.Equal("Xreply_size 250", received[1]);
            Assert.Equal("sselect id, name, made from \"sys\".\"items\" where id > 0 and name <> 'a''b'\n;", received[2]);

            var refused = new MonetConnection("host=127.0.0.1;port=1;username=a;password=b");
            Assert.Throws<SocketException>(() => refused.Open());
        }

        private static void WriteMessage(Stream stream, string text)
        {
            var bytes = Encoding.UTF8.GetBytes(text);
            var header = (bytes.Length << 1) | 1;
            stream.Write(new[] { (byte)(header & 0xFF), (byte)(header >> 8) }, 0, 2);
            stream.Write(bytes, 0, bytes.Length);
        }

        private static string ReadMessage(Stream stream)
        {
            var message = new MemoryStream();
            bool last;
            do
            {
                var header = new byte[2];
                stream.ReadExactly(header, 0, 2);
                var value = header[0] | (header[1] << 8);
                last = (value & 1) == 1;
                var block = new byte[value >> 1];
                stream.ReadExactly(block, 0, block.Length);
                message.Write(block, 0, block.Length);
            } while (!last);
            return Encoding.UTF8.GetString(message.ToArray());
        }
    }
}
