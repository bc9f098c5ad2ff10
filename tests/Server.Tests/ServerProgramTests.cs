using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Reflection;
using System.Text.Json;
using System.Threading.Tasks;
using GrapeCity.Enterprise.Identity.Services;
using Npgsql;
using Xunit;

namespace Server.Tests
{
    /// <summary>
    /// The server program started as its own process from its output folder (its appsettings.json
    /// and Plugins/), the way the README starts it, on fresh databases of its own.
    /// </summary>
    public class ServerProgramTests
    {
        private const string Admin = "Host=127.0.0.1;Port=5432;Username=postgres;Password=postgres;Database=postgres";

        private static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        [Fact]
        public async Task StartsOnFreshDatabasesAnswersHealthCheckAndIssuesAdminToken()
        {
            var serverDir = typeof(ServerProgramTests).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>()
                .Single(a => a.Key == "ServerDirectory").Value;
            var prefix = "server_" + Guid.NewGuid().ToString("N").Substring(0, 12);
            var databases = new[] { prefix + "_storage", prefix + "_identity", prefix + "_extraction" };
            string Connection(string database) => new NpgsqlConnectionStringBuilder(Admin) { Database = database }.ConnectionString;
            var port = FreePort();
            var url = $"http://127.0.0.1:{port}";
            var settings = new Dictionary<string, string>
            {
                ["urls"] = url,
                ["IdentityServer:Url"] = url,
                ["ClientSettings:0:AllowedUris:0"] = url,
                ["ScheduleConfig:Port"] = FreePort().ToString(),
                ["Storage:ConnectionString"] = Connection(databases[0]),
                ["IdentityServer:ConnectionString"] = Connection(databases[1]),
                ["DataExtraction:ConnectionString"] = Connection(databases[2]),
                ["Serilog:MinimumLevel"] = "Warning",
            };
            var start = new ProcessStartInfo("dotnet")
            {
                WorkingDirectory = serverDir,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            start.ArgumentList.Add("Belrovan.Server.dll");
            foreach (var setting in settings)
            {
                start.ArgumentList.Add($"--{setting.Key}={setting.Value}");
            }
            var output = new ConcurrentQueue<string>();
            using var process = Process.Start(start);
            process.OutputDataReceived += (_, e) => { if (e.Data != null) output.Enqueue(e.Data); };
            process.ErrorDataReceived += (_, e) => { if (e.Data != null) output.Enqueue(e.Data); };
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            try
            {
                using var client = new HttpClient { BaseAddress = new Uri(url) };
                HttpResponseMessage health = null;
                for (var i = 0; i < 600 && health == null && !process.HasExited; i++)
                {
                    try { health = await client.GetAsync("/api/healthcheck"); }
                    catch (HttpRequestException) { await Task.Delay(200); }
                }
                Assert.True(health != null, "server did not answer:\n" + string.Join("\n", output.TakeLast(40)));
                Assert.Equal(HttpStatusCode.OK, health.StatusCode);

                var token = await client.PostAsync("/connect/token", new FormUrlEncodedContent(new Dictionary<string, string>
                {
                    ["grant_type"] = "password",
                    ["client_id"] = "http-portal",
                    ["client_secret"] = SecretGenerator.ConstSecret,
                    ["scope"] = "openid profile server_portal",
                    ["username"] = "admin",
                    ["password"] = "admin",
                }));
                var body = await token.Content.ReadAsStringAsync();
                Assert.True(token.StatusCode == HttpStatusCode.OK, body);
                Assert.False(string.IsNullOrEmpty(JsonDocument.Parse(body).RootElement.GetProperty("access_token").GetString()));

                // "q" on the console quits the program.
                await process.StandardInput.WriteLineAsync("q");
                await process.StandardInput.FlushAsync();
                Assert.True(process.WaitForExit(30000), "server did not quit on 'q'");
                Assert.Equal(0, process.ExitCode);
            }
            finally
            {
                if (!process.HasExited)
                {
                    process.Kill(true);
                    process.WaitForExit();
                }
                NpgsqlConnection.ClearAllPools();
                await using var admin = new NpgsqlConnection(Admin);
                await admin.OpenAsync();
                foreach (var database in databases)
                {
                    await using var drop = new NpgsqlCommand($"DROP DATABASE IF EXISTS \"{database}\" WITH (FORCE)", admin);
                    await drop.ExecuteNonQueryAsync();
                }
            }
        }
    }
}
