using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http.Headers;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using GrapeCity.Enterprise.Data.DataSource.Common.Proxy;
using GrapeCity.Enterprise.Data.DataSource.Proxied.GBase8s;
using GrapeCity.Enterprise.Data.DataSource.Proxied.Hive;
using GrapeCity.Enterprise.Data.DataSource.Proxied.GBase8a;
using GrapeCity.Enterprise.Data.DataSource.Proxied.ElasticSearch;
using Npgsql;
using Xunit;

namespace FileProviders.Tests
{
    /// <summary>
    /// The proxied providers (GBase8s, Hive, GBase8a, Elasticsearch SQL) running their query through the JDBC proxy stand-in, which runs
    /// it on a local PostgreSQL database made for the test.
    /// </summary>
    public class ProxiedProviderTests : IDisposable
    {
        private const string Server = "Host=127.0.0.1;Port=5432;Username=postgres;Password=postgres";
        private readonly string _database = "proxied_tests_" + Guid.NewGuid().ToString("N");
        private readonly string _password = Guid.NewGuid().ToString("N");
        private readonly int _port;
        private readonly Process _service;

        public ProxiedProviderTests()
        {
            using (var admin = new NpgsqlConnection(Server + ";Database=postgres"))
            {
                admin.Open();
                using var create = new NpgsqlCommand($"CREATE DATABASE {_database}", admin);
                create.ExecuteNonQuery();
            }
            using (var connection = new NpgsqlConnection($"{Server};Database={_database}"))
            {
                connection.Open();
                using var setup = new NpgsqlCommand("CREATE TABLE items (name text, qty int); INSERT INTO items VALUES ('bolt',10),('nut',4),('glue',7)", connection);
                setup.ExecuteNonQuery();
            }

            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            _port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            // The stand-in is built beside this project (same configuration); it is started from its
            // own folder so that it reads its appsettings.json.
            var output = new DirectoryInfo(AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar));
            var configuration = output.Parent.Name;
            var root = output;
            while (!File.Exists(Path.Combine(root.FullName, "Security.slnx")))
            {
                root = root.Parent;
            }
            var serviceFolder = Path.Combine(root.FullName, "stubs", "JdbcProxyService", "bin", configuration, output.Name);
            var start = new ProcessStartInfo("dotnet")
            {
                WorkingDirectory = serviceFolder,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            foreach (var argument in new[] { "JdbcProxyService.dll", $"--Urls=http://127.0.0.1:{_port}", $"--Auth:Password={_password}", $"--Backend={Server};Database=postgres" })
            {
                start.ArgumentList.Add(argument);
            }
            _service = Process.Start(start);
            _service.OutputDataReceived += (_, _) => { };
            _service.ErrorDataReceived += (_, _) => { };
            _service.BeginOutputReadLine();
            _service.BeginErrorReadLine();
            var proxy = new TestProxy(_port, _password);
            for (var i = 0; i < 100 && !proxy.IsAlive(); i++)
            {
                Thread.Sleep(200);
            }
        }

        public void Dispose()
        {
            _service.Kill(true);
            _service.WaitForExit();
            _service.Dispose();
            NpgsqlConnection.ClearAllPools();
            using var admin = new NpgsqlConnection(Server + ";Database=postgres");
            admin.Open();
            using var drop = new NpgsqlCommand($"DROP DATABASE IF EXISTS {_database} WITH (FORCE)", admin);
            drop.ExecuteNonQuery();
        }

        [Theory]
        [InlineData("GBase8s")]
        [InlineData("Hive")]
        [InlineData("GBase8a")]
        [InlineData("ElasticSearch")]
        public void QueryRunsThroughTheProxyService(string provider)
        {
            var proxy = new TestProxy(_port, _password);
            System.Data.Common.DbConnection connection = provider switch
            {
                "GBase8s" => new GcProxiedGBase8sConnection($"jdbc:gbasedbt-sqli://127.0.0.1:9088/{_database}", proxy),
                "Hive" => new GcProxiedHiveConnection($"jdbc:hive2://127.0.0.1:10000/{_database}", proxy),
                "GBase8a" => new GcProxiedGBase8aConnection($"jdbc:gbase://127.0.0.1:5258/{_database}", proxy),
                _ => new GcProxiedElasticSearchConnection($"jdbc:es://127.0.0.1:9200/{_database}", proxy),
            };

            var (types, rows) = FileProviderTests.Query(connection, "SELECT name, qty FROM items WHERE qty > 5 ORDER BY name");

            Assert.Equal(new[] { typeof(string), typeof(int) }, types);
            Assert.Equal(new[] { "bolt", "glue" }, rows.Select(r => (string)r[0]));
            Assert.Equal(new object[] { 10, 7 }, rows.Select(r => r[1]));
        }

        [Fact]
        public void GBase8sListsDatabasesMoreThanOnce()
        {
            var proxy = new TestProxy(_port, _password);
            // The list is asked for with the database part left empty, and with no database part.
            foreach (var url in new[] { "jdbc:gbasedbt-sqli://127.0.0.1:9088/:GBASEDBTSERVER=gbase01", "jdbc:gbasedbt-sqli://127.0.0.1:9088:GBASEDBTSERVER=gbase01" })
            {
                using var connection = new GcProxiedGBase8sConnection(url, proxy);

                Assert.Contains(_database, connection.GetDatabases());
                Assert.Contains(_database, connection.GetDatabases());
                Assert.Equal(url, connection.UnderlyingConnection.ConnectionString);
            }
        }

        /// <summary>
        /// The proxy address and credentials the host hands to proxied connections.
        /// </summary>
        private sealed class TestProxy : IProxyProvider
        {
            private readonly int _port;

            public TestProxy(int port, string password)
            {
                _port = port;
                AuthenticationHeaderValue = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes("java_service:" + password)));
            }

            public string ProxyUri => $"http://127.0.0.1:{_port}";

            public AuthenticationHeaderValue AuthenticationHeaderValue { get; }

            public bool IsAlive()
            {
                try
                {
                    using var client = new TcpClient();
                    client.Connect(IPAddress.Loopback, _port);
                    return true;
                }
                catch (SocketException)
                {
                    return false;
                }
            }
        }
    }
}
