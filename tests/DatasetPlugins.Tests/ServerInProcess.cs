using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Grapecity.Enterprise.Server;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Hosting;

namespace Server.Tests
{
    /// <summary>
    /// The server program (096) run in this process by its own Main, with its output folder's
    /// settings and Plugins/, on a free port and fresh databases. The host Main builds hands the
    /// test the program's own services, for jobs a test begins just behind a licence check.
    /// Main runs once in a process (it stops on its program-wide cancellation).
    /// </summary>
    public sealed class ServerInProcess : IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object>>
    {
        private readonly TaskCompletionSource<IHost> _built = new();
        private readonly string _url = $"http://127.0.0.1:{ServerProcess.FreePort()}";
        private Task<int> _main;

        public ServerProcess Server { get; private set; }
        public IServiceProvider Services { get; private set; }

        // The program sets this before its first use of Npgsql (ValidateDatabaseConnection); in
        // this process the tests use Npgsql first, when the switch is read.
        [ModuleInitializer]
        internal static void LegacyTimestamps() => AppContext.SetSwitch("Npgsql.EnableLegacyTimestampBehavior", true);

        public static async Task<ServerInProcess> StartAsync(IDictionary<string, string> extraSettings)
        {
            var serverDir = typeof(ServerInProcess).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>()
                .Single(a => a.Key == "ServerDirectory").Value;
            var prefix = "inprocess_" + Guid.NewGuid().ToString("N").Substring(0, 12);
            var databases = new[] { "Storage", "IdentityServer", "DataExtraction" };
            var server = new ServerInProcess();
            var args = databases.Select(d => $"{d}:ConnectionString={ServerProcess.Connection(prefix + d.ToLower())}")
                .Concat(new[] { "contentRoot=" + serverDir, $"Plugins:Directories:0={serverDir}Plugins", "urls=" + server._url, "IdentityServer:Url=" + server._url,
                    "ClientSettings:0:AllowedUris:0=" + server._url, $"ScheduleConfig:Port={ServerProcess.FreePort()}", "Serilog:MinimumLevel=Warning" })
                .Concat(extraSettings.Select(s => $"{s.Key}={s.Value}")).Select(s => "--" + s).ToArray();
            server.Server = new ServerProcess(null, server._url, databases.Select(d => prefix + d.ToLower()).ToArray());
            using (DiagnosticListener.AllListeners.Subscribe(server))
            {
                server._main = Task.Run(() => Program.Main(args));
                server.Services = (await server._built.Task.WaitAsync(TimeSpan.FromMinutes(2))).Services;
            }
            for (var i = 0; i < 600 && !server._main.IsCompleted; i++)
            {
                try
                {
                    if ((await server.Server.Client.GetAsync("/api/healthcheck")).IsSuccessStatusCode) return server;
                }
                catch (HttpRequestException)
                {
                }
                await Task.Delay(200);
            }
            await server.DisposeAsync();
            throw new InvalidOperationException("the server in this process did not answer");
        }

        // The host Main builds is told apart from other hosts built in this process by its address.
        void IObserver<DiagnosticListener>.OnNext(DiagnosticListener listener)
        {
            if (listener.Name == "Microsoft.Extensions.Hosting") listener.Subscribe(this);
        }

        void IObserver<KeyValuePair<string, object>>.OnNext(KeyValuePair<string, object> e)
        {
            if (e.Key == "HostBuilt" && e.Value is IHost host && host.Services.GetService(typeof(IConfiguration)) is IConfiguration c && c["urls"] == _url)
                _built.TrySetResult(host);
        }

        void IObserver<DiagnosticListener>.OnCompleted() { }
        void IObserver<DiagnosticListener>.OnError(Exception error) { }
        void IObserver<KeyValuePair<string, object>>.OnCompleted() { }
        void IObserver<KeyValuePair<string, object>>.OnError(Exception error) { }

        public async Task DisposeAsync()
        {
            Program._progCancSource.Cancel();
            if (_main != null) await _main;
            await Server.DisposeAsync();
        }
    }
}
