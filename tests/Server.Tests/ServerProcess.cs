using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Sockets;
using System.Reflection;
using System.Text.Json;
using System.Threading.Tasks;
using GrapeCity.Enterprise.Identity.Services;
using Npgsql;

namespace Server.Tests
{
    /// <summary>
    /// The server program started as its own process from its output folder (its appsettings.json
    /// and Plugins/), the way the README starts it, on a free port and fresh databases of its own.
    /// Test projects that need the running server link this file and set the "ServerDirectory"
    /// assembly metadata to 096's output folder.
    /// </summary>
    public sealed class ServerProcess : IAsyncDisposable
    {
        public const string Admin = "Host=127.0.0.1;Port=5432;Username=postgres;Password=postgres;Database=postgres";
        private readonly string[] _databases;

        public Process Process { get; }
        public string Url { get; }
        public HttpClient Client { get; }
        public ConcurrentQueue<string> Output { get; } = new();

        internal ServerProcess(Process process, string url, string[] databases)
        {
            Process = process;
            Url = url;
            _databases = databases;
            Client = new HttpClient { BaseAddress = new Uri(url) };
        }

        /// <summary>
        /// A free port below the system's ephemeral range (32768 and up), so that no outgoing
        /// connection, such as a database pool's, takes it before the server binds it; each port is
        /// handed out once per run.
        /// </summary>
        public static int FreePort()
        {
            lock (HandedOutPorts)
            {
                while (true)
                {
                    var port = Random.Shared.Next(20000, 32768);
                    if (!HandedOutPorts.Add(port)) continue;
                    try
                    {
                        var probe = new TcpListener(IPAddress.Loopback, port);
                        probe.Start();
                        probe.Stop();
                        return port;
                    }
                    catch (SocketException)
                    {
                    }
                }
            }
        }

        private static readonly HashSet<int> HandedOutPorts = new HashSet<int>();

        public static string Connection(string database) =>
            new NpgsqlConnectionStringBuilder(Admin) { Database = database }.ConnectionString;

        /// <summary>A program started with dotnet from its output folder; its output lines go to output.</summary>
        public static Process StartProgram(string directory, string dll, IEnumerable<string> args, ConcurrentQueue<string> output, IDictionary<string, string> environment = null)
        {
            var start = new ProcessStartInfo("dotnet") { WorkingDirectory = directory, RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true };
            start.ArgumentList.Add(dll);
            foreach (var arg in args) start.ArgumentList.Add(arg);
            foreach (var pair in environment ?? new Dictionary<string, string>()) start.Environment[pair.Key] = pair.Value;
            var process = Process.Start(start);
            process.OutputDataReceived += (_, e) => { if (e.Data != null) output.Enqueue(e.Data); };
            process.ErrorDataReceived += (_, e) => { if (e.Data != null) output.Enqueue(e.Data); };
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            return process;
        }

        /// <summary>Starts the server and waits until it answers its health check.</summary>
        public static async Task<ServerProcess> StartAsync(IDictionary<string, string> extraSettings = null, IDictionary<string, string> environment = null)
        {
            var serverDir = typeof(ServerProcess).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>()
                .Single(a => a.Key == "ServerDirectory").Value;
            var prefix = "server_" + Guid.NewGuid().ToString("N").Substring(0, 12);
            var databases = new[] { prefix + "_storage", prefix + "_identity", prefix + "_extraction" };
            var url = $"http://127.0.0.1:{FreePort()}";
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
            foreach (var setting in extraSettings ?? new Dictionary<string, string>())
            {
                settings[setting.Key] = setting.Value;
            }
            var start = new ProcessStartInfo("dotnet")
            {
                WorkingDirectory = serverDir,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            start.ArgumentList.Add("Belrovan.Server.dll");
            foreach (var pair in environment ?? new Dictionary<string, string>()) start.Environment[pair.Key] = pair.Value;
            foreach (var setting in settings)
            {
                start.ArgumentList.Add($"--{setting.Key}={setting.Value}");
            }
            var server = new ServerProcess(Process.Start(start), url, databases);
            server.Process.OutputDataReceived += (_, e) => { if (e.Data != null) server.Output.Enqueue(e.Data); };
            server.Process.ErrorDataReceived += (_, e) => { if (e.Data != null) server.Output.Enqueue(e.Data); };
            server.Process.BeginOutputReadLine();
            server.Process.BeginErrorReadLine();
            for (var i = 0; i < 600 && !server.Process.HasExited; i++)
            {
                try
                {
                    if ((await server.Client.GetAsync("/api/healthcheck")).StatusCode == HttpStatusCode.OK)
                    {
                        return server;
                    }
                }
                catch (HttpRequestException)
                {
                }
                await Task.Delay(200);
            }
            var log = string.Join("\n", server.Output.TakeLast(40));
            await server.DisposeAsync();
            throw new InvalidOperationException("server did not answer:\n" + log);
        }

        /// <summary>A password-grant token response from the server's own identity service.</summary>
        public Task<HttpResponseMessage> RequestTokenAsync(string username = "admin", string password = "admin") =>
            Client.PostAsync("/connect/token", new FormUrlEncodedContent(new Dictionary<string, string>
            {
                ["grant_type"] = "password",
                ["client_id"] = "http-portal",
                ["client_secret"] = SecretGenerator.ConstSecret,
                ["scope"] = "openid profile server_portal",
                ["username"] = username,
                ["password"] = password,
            }));

        /// <summary>A client that sends the admin's access token.</summary>
        public async Task<HttpClient> AdminClientAsync()
        {
            var response = await RequestTokenAsync();
            var body = await response.Content.ReadAsStringAsync();
            response.EnsureSuccessStatusCode();
            var client = new HttpClient { BaseAddress = new Uri(Url) };
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer",
                JsonDocument.Parse(body).RootElement.GetProperty("access_token").GetString());
            return client;
        }

        public async ValueTask DisposeAsync()
        {
            if (Process?.HasExited == false)
            {
                Process.Kill(true);
                Process.WaitForExit();
            }
            Client.Dispose();
            NpgsqlConnection.ClearAllPools();
            await using var admin = new NpgsqlConnection(Admin);
            await admin.OpenAsync();
            foreach (var database in _databases)
            {
                await using var drop = new NpgsqlCommand($"DROP DATABASE IF EXISTS \"{database}\" WITH (FORCE)", admin);
                await drop.ExecuteNonQueryAsync();
            }
        }
    }
}
