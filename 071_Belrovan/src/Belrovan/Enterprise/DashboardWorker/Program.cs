using System;
using System.IO;
using System.Threading;
using Microsoft.AspNetCore;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Configuration;
using Grapecity.Enterprise.WorkerApp;
using Serilog;

namespace Belrovan.Enterprise.DashboardWorker
{
    public class Program
    {
        /// <summary>
        /// return code
        /// 0: normal quit
        /// 1: unknown error
        /// </summary>
        public static int Main(string[] args)
        {
            // Later sources override earlier ones, so command-line arguments win over environment
            // variables, which win over appsettings.json; a missing appsettings.json throws here,
            // before the try block.
            var configBuilder = new ConfigurationBuilder()
               .SetBasePath(Directory.GetCurrentDirectory())
               .AddJsonFile("appsettings.json", optional: false)
               .AddEnvironmentVariables()
               .AddCommandLine(args);
            var Configuration = configBuilder.Build();
            var host = WebHost.CreateDefaultBuilder(args)
                .UseConfiguration(Configuration)
                .ConfigureServices(services => services.AddSerilog())
                .UseStartup<Startup>()
                .ConfigureKestrel(serverOptions =>
                {
                    // Synchronous request or response body I/O would otherwise throw in Kestrel.
                    serverOptions.AllowSynchronousIO = true;
                })
                .ConfigureLogging((context, _) => Log.Logger = new LoggerConfiguration().ReadFrom.Configuration(context.Configuration).CreateLogger());
            try
            {
                var cts = new CancellationTokenSource();
                var host1 = host.Build();
                Console.CancelKeyPress += (sender, e) =>
                {
                    // Keeps the process alive after Ctrl+C so the host can stop through the token
                    // and the finally block still flushes the log.
                    e.Cancel = true;
                    cts.Cancel();
                };
                // Whenever the host stops on its own, the token is cancelled too so that a pending
                // ReadLine returns null and the loop can end.
                // Registers with the server as the worker for dashboard exports (dbd$export) while it runs.
                var host1task = host1.RunWorker(new[] { "dbd$export" }, cts.Token).ContinueWith(t =>
                {
                    if (!cts.IsCancellationRequested)
                    {
                        cts.Cancel();
                    }
                    if (t.IsFaulted)
                    {
                        t.GetAwaiter().GetResult();
                    }
                });
                // Polls the host task every 10 ms between console reads; the loop ends once the
                // host finishes, whatever the cause.
                while (!host1task.Wait(10))
                {
                    // Null means the read was cancelled; the null-conditional keeps that from
                    // throwing.
                    var line = ReadLine(cts.Token)?.ToLowerInvariant();
                    if (line is "q" or "quit")
                    {
                        Log.Information("Recieved shutdown command, shutting down host.");
                        cts.Cancel();
                        // Waits for a graceful shutdown so the following log line only appears
                        // after the host has stopped.
                        host1task.Wait();
                        Log.Information("Successfuly terminated host.");
                        break;
                    }
                }
                return 0;
            }
            catch (Exception ex)
            {
                Log.Fatal(ex, "Host terminated unexpectedly");
                return 1;
            }
            finally
            {
                Log.CloseAndFlush();
            }
        }
        /// <summary>
        /// Reading the input from standard input.
        /// Since the underlying ReadLine of Console will keep intercepting input information(that would not allow to Cancel), this low-level-like way 
        /// would be used.
        /// Issue: https://github.com/dotnet/runtime/issues/64006
        /// </summary>
        private static string ReadLine(CancellationToken token)
        {
            // A fresh stdin stream and reader are opened for every line and disposed after it, so
            // input past the first line is not kept between calls.
            using var stream = Console.OpenStandardInput();
            using var reader = new StreamReader(stream);
            var inputTask = reader.ReadLineAsync();
            try
            {
                // On cancellation the pending ReadLineAsync task is abandoned rather than awaited.
                inputTask.Wait(token);
                return inputTask.Result;
            }
            catch (OperationCanceledException)
            {
                return null;
            }
        }
    }
}
