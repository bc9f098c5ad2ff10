/*
 * Runs the reporting worker as an ASP.NET Core host and keeps the console open for a quit command.
 * It reads configuration from hosting.json, environment variables and the command line, and sets
 * up Serilog from that configuration while the host is built. It runs the host as a worker for two
 * task names. The console loop cancels the worker and waits for it to finish when the user types
 * "q" or "quit". Main returns 0 once the worker task completes and 1 if anything in the try block
 * throws.
 */
using System;
using System.Diagnostics;
using System.IO;
using Microsoft.AspNetCore;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Configuration;
using Serilog;
using System.Threading;
using System.Threading.Tasks;
using Grapecity.Enterprise.WorkerApp;
using Microsoft.AspNetCore.Server.Kestrel.Core;
using Serilog.Extensions.Hosting;
using Microsoft.Extensions.DependencyInjection;

namespace Grapecity.Enterprise.ReportingWorker
{
    public class Program
    {
        public static int Main(string[] args)
        {
            var watcherPid = Environment.GetEnvironmentVariable("WATCHER_PID");
            // An empty or non-numeric WATCHER_PID skips watching entirely. GetProcessById throws
            // if no process has that id, and because this runs before the try block, that
            // exception is not turned into exit code 1.
            if (!string.IsNullOrEmpty(watcherPid) && int.TryParse(watcherPid, out var watcherPidNumber))
            {
                Console.WriteLine("Watcher PID: {0}", watcherPidNumber);
                var watcherProcess = Process.GetProcessById(watcherPidNumber);
                // Exited is raised only when EnableRaisingEvents is true; without it, the kill
                // below would never run when the watcher exits.
                watcherProcess.EnableRaisingEvents = true;
                watcherProcess.Exited += (sender, e) =>
                {
                    Process.GetCurrentProcess().Kill();
                };
            }

            // Later sources override earlier ones, so a command-line value beats an environment
            // variable, which beats hosting.json; a missing hosting.json is not an error.
            var configuration = new ConfigurationBuilder()
                .SetBasePath(Directory.GetCurrentDirectory())
                .AddJsonFile("hosting.json", optional: true)
                .AddEnvironmentVariables()
                .AddCommandLine(args)
                .Build();

            // The logging callback replaces the static Serilog logger using the host's final
            // configuration, so Log.* calls made later in Main write through it.
            var builder = WebHost.CreateDefaultBuilder(args)
                .UseConfiguration(configuration)
                .ConfigureServices(services => services.AddSerilog())
                .UseStartup<Startup>()
                .ConfigureKestrel(serverOptions =>
                {
                    // Kestrel rejects synchronous reads and writes on request and response streams
                    // unless this is enabled.
                    serverOptions.AllowSynchronousIO = true;
                })
                .ConfigureLogging((context, _) => Log.Logger = new LoggerConfiguration().ReadFrom
                    .Configuration(context.Configuration).CreateLogger());
            try
            {
                using var ctokenSource = new CancellationTokenSource();
                var host = builder.Build();
                // The token is cancelled only by the quit command below, so otherwise the worker
                // runs until it ends on its own or faults.
                var task = host.RunWorker(new[] { "rpt$render", "rpt$param" }, ctokenSource.Token);
                // Polls every 10 ms; input is read in the background, so task completion is
                // noticed without waiting for a line of input.
                Task<string> readTask = null;
                while (!task.Wait(10))
                {
                    // ??= starts a new background read only after the previous line has been
                    // consumed, so a pending ReadLine carries over between iterations instead of
                    // piling up.
                    readTask ??= Task.Run(() => Console.ReadLine());
                    if (!readTask.Wait(10))
                        continue;
                    // ReadLine returns null at end of input; the ?. keeps cmd null, and null
                    // matches neither command.
                    var cmd = readTask.Result?.ToLowerInvariant();
                    readTask = null;
                    if(string.Equals(cmd, "q") || string.Equals(cmd, "quit"))
                    {
                        Log.Information("Recieved shutdown command, shutting down host.");
                        ctokenSource.Cancel();
                        // Cancel followed by Wait blocks until the worker has stopped; the outer
                        // loop then sees the task completed and exits with 0.
                        task.Wait();
                        Log.Information("Successfuly terminated host.");
                    }
                }
            }
            catch (Exception e)
            {
                Log.Fatal(e, "Host terminated unexpectedly");
                return 1;
            }
            finally
            {
                // Runs on both the success and the failure path, so buffered log events are
                // written before Main returns.
                Log.CloseAndFlush();
            }
            return 0;
        }
    }
}
