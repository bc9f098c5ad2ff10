using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO.Compression;
using System.Net;
using System.Net.Http.Headers;
using System.Reflection;
using System.Text.Json;
using GrapeCity.Enterprise.Identity.Services;
using Npgsql;
using Server.Tests;
using Xunit;

namespace ServiceMonitor.Tests;

public class MonitorStartsServerTests
{
    /// <summary>
    /// The monitor started from (a copy of) its output folder, as the README starts it, with a conf
    /// whose Server entry points at 096's output: it starts the server with the conf's storage on
    /// local PostgreSQL, and the server's node API reaches the monitor over Akka, its log zip too.
    /// </summary>
    [Fact]
    public async Task Starts_the_server_from_its_conf_and_serves_its_node_api_and_logs()
    {
        string Metadata(string key) => typeof(MonitorStartsServerTests).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().Single(a => a.Key == key).Value;
        var source = Metadata("MonitorDirectory");
        var root = Path.Combine(Path.GetTempPath(), "monitor_" + Guid.NewGuid().ToString("N"));
        var dir = Path.Combine(root, "Monitor");
        foreach (var file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
        {
            var target = Path.Combine(dir, Path.GetRelativePath(source, file));
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            File.Copy(file, target);
        }
        File.Delete(Path.Combine(dir, "conf", "nodes.json"));

        var prefix = "monitor_" + Guid.NewGuid().ToString("N").Substring(0, 12);
        var databases = new[] { prefix + "_storage", prefix + "_identity", prefix + "_extraction" };
        var url = $"http://127.0.0.1:{ServerProcess.FreePort()}";
        var clusterPort = ServerProcess.FreePort();
        File.WriteAllText(Path.Combine(dir, "conf", "Cyravex.conf"), $@"<?xml version=""1.0"" encoding=""utf-8""?>
<SystemConfig xmlns=""clr-namespace:ConfigMigration.Configuration.V60;assembly=ConfigMigration"">
  <Cluster><Host>127.0.0.1</Host><Port>{clusterPort}</Port><Role>primary</Role></Cluster>
  <Services>
    <Server>
      <Urls>{url}</Urls>
      <IdentityServerUrl>{url}</IdentityServerUrl>
      <WorkingDirectory>{Metadata("ServerDirectory")}</WorkingDirectory>
      <ServerCluster><Host>127.0.0.1</Host><Port>{ServerProcess.FreePort()}</Port>
        <PrimaryNode><Host>127.0.0.1</Host><Port>{clusterPort}</Port></PrimaryNode></ServerCluster>
      <SchedulerConfig><Mode>InProcess</Mode><ServerPort>{ServerProcess.FreePort()}</ServerPort></SchedulerConfig>
      <Storage><StorageType>Postgres</StorageType><ConnectionString>{ServerProcess.Connection(databases[0])}</ConnectionString></Storage>
      <IdentityServer><StorageType>Postgres</StorageType><ConnectionString>{ServerProcess.Connection(databases[1])}</ConnectionString></IdentityServer>
      <DataExtraction><StorageType>Postgres</StorageType><ConnectionString>{ServerProcess.Connection(databases[2])}</ConnectionString></DataExtraction>
    </Server>
  </Services>
</SystemConfig>");

        var output = new ConcurrentQueue<string>();
        var monitor = Process.Start(new ProcessStartInfo(Path.Combine(dir, OperatingSystem.IsWindows() ? "ServiceMonitor.exe" : "ServiceMonitor"))
        {
            WorkingDirectory = dir,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
        });
        monitor.OutputDataReceived += (_, e) => { if (e.Data != null) output.Enqueue(e.Data); };
        monitor.ErrorDataReceived += (_, e) => { if (e.Data != null) output.Enqueue(e.Data); };
        monitor.BeginOutputReadLine();
        monitor.BeginErrorReadLine();
        using var client = new HttpClient { BaseAddress = new Uri(url) };
        try
        {
            var healthy = false;
            for (var i = 0; i < 600 && !healthy && !monitor.HasExited; i++)
            {
                try { healthy = (await client.GetAsync("/api/healthcheck")).StatusCode == HttpStatusCode.OK; }
                catch (HttpRequestException) { }
                if (!healthy) await Task.Delay(200);
            }
            Assert.True(healthy, "server did not answer:\n" + string.Join("\n", output.TakeLast(40)));

            var token = await client.PostAsync("/connect/token", new FormUrlEncodedContent(new Dictionary<string, string>
            {
                ["grant_type"] = "password",
                ["client_id"] = "http-portal",
                ["client_secret"] = SecretGenerator.ConstSecret,
                ["scope"] = "openid profile server_portal",
                ["username"] = "admin",
                ["password"] = "admin",
            }));
            var tokenBody = await token.Content.ReadAsStringAsync();
            Assert.True(token.IsSuccessStatusCode, tokenBody + "\n" + string.Join("\n", output.TakeLast(40)));
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer",
                JsonDocument.Parse(tokenBody).RootElement.GetProperty("access_token").GetString());

            var nodes = await client.GetAsync("/api/node/list");
            var body = await nodes.Content.ReadAsStringAsync();
            Assert.True(nodes.IsSuccessStatusCode, nodes.StatusCode + body + "\n" + string.Join("\n", output.TakeLast(60)));
            // The monitor answers with its node list: itself, up, running the server it started.
            var result = JsonDocument.Parse(body).RootElement;
            Assert.True(result.GetProperty("success").GetBoolean(), body);
            var primary = result.GetProperty("data").EnumerateArray().Single(n => n.GetProperty("role").GetString() == "primary");
            Assert.Equal(clusterPort.ToString(), primary.GetProperty("port").GetString());
            Assert.Equal("Up", primary.GetProperty("status").GetString());
            var server = Assert.Single(primary.GetProperty("services").EnumerateArray());
            Assert.Equal("Server", server.GetProperty("name").GetString());
            Assert.Equal("Running", server.GetProperty("status").GetString());

            // The monitor's logs come through the server whole: a zip holding the node's zip.
            var logs = await client.GetAsync("/api/node/download/logs");
            Assert.True(logs.IsSuccessStatusCode, logs.StatusCode + "\n" + string.Join("\n", output.TakeLast(60)));
            using var archive = new ZipArchive(await logs.Content.ReadAsStreamAsync());
            using var node = new ZipArchive(Assert.Single(archive.Entries).Open());
            using var log = new StreamReader(node.Entries.First(e => e.FullName.StartsWith("logs/system/monitor-")).Open());
            Assert.NotEmpty(log.ReadToEnd());
        }
        finally
        {
            if (!monitor.HasExited)
            {
                monitor.Kill(true);
                monitor.WaitForExit();
            }
            NpgsqlConnection.ClearAllPools();
            await using var admin = new NpgsqlConnection(ServerProcess.Admin);
            await admin.OpenAsync();
            foreach (var database in databases)
            {
                await using var drop = new NpgsqlCommand($"DROP DATABASE IF EXISTS \"{database}\" WITH (FORCE)", admin);
                await drop.ExecuteNonQueryAsync();
            }
            Directory.Delete(root, true);
        }
    }
}
