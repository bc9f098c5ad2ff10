using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using GrapeCity.Enterprise.Data.DataSource.Common.Parameter;
using GrapeCity.Enterprise.Data.DataSource.MonetDB;
using Xunit;

namespace Providers.Tests
{
    /// <summary>
    /// The MonetDB client against a loopback MAPI server, as in
    /// <see cref="ServerlessProviderTests"/>: null and decimal parameters in the query text, and a
    /// TIME column read back.
    /// </summary>
    public class MonetDbClientTests
    {
        /// <summary>
        /// Answers the login and the reply size, records the query and answers it with the given
        /// result, then runs <paramref name="client"/> against it.
        /// </summary>
        private static async Task<string> Converse(string result, Action<GcMonetDBConnection> client)
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            var received = new List<string>();
            var server = Task.Run(() =>
            {
                using var socket = listener.AcceptTcpClient();
                var stream = socket.GetStream();
                WriteMessage(stream, "salt123:merovingian:9:RIPEMD160,SHA512,SHA256,MD5:LIT:SHA512:\n");
                received.Add(ReadMessage(stream));
                WriteMessage(stream, "");
                received.Add(ReadMessage(stream));
                WriteMessage(stream, "");
                received.Add(ReadMessage(stream));
                WriteMessage(stream, result);
            });
            try
            {
                using var conn = new GcMonetDBConnection($"host=127.0.0.1;port={port};username=monetdb;password=monetdb;database=demo");
                conn.Open();
                client(conn);
                await server;
            }
            finally
            {
                listener.Stop();
            }
            return received[2];
        }

        private const string OneInt = "&1 0 1 1 1\n% sys.t # table_name\n% v # name\n% int # type\n% 1 # length\n[ 1\t]\n";

        [Fact]
        public async Task NullAndDecimalParametersBecomeNullAndAPointUnderACommaCulture()
        {
            var culture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                var query = await Converse(OneInt, conn =>
                {
                    using var cmd = conn.CreateCommand();
                    cmd.CommandText = "select v from t where price > @min and note is not distinct from @note and tag is not distinct from @tag";
                    cmd.Parameters.Add(new GCDbParameter("@min", 2.5m));
                    cmd.Parameters.Add(new GCDbParameter("@note", DBNull.Value));
                    cmd.Parameters.Add(new GCDbParameter("@tag", null));
                    using var reader = cmd.ExecuteReader();
                    Assert.True(reader.Read());
                });

                Assert.Equal("sselect v from t where price > 2.5 and note is not distinct from NULL and tag is not distinct from NULL\n;", query);
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public async Task TimeColumnReadsAsATimeSpan()
        {
            await Converse("&1 0 1 1 1\n% sys.t # table_name\n% opens # name\n% time # type\n% 8 # length\n[ 12:34:56\t]\n", conn =>
            {
                using var cmd = conn.CreateCommand();
                cmd.CommandText = "select opens from t";
                using var reader = cmd.ExecuteReader();
                Assert.Equal(typeof(TimeSpan), reader.GetFieldType(0));
                Assert.True(reader.Read());
                Assert.Equal(new TimeSpan(12, 34, 56), reader.GetValue(0));
            });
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
