/*
 * Runs the scheduler web host while the main thread reads console commands. Main builds the host,
 * starts it with a shared cancellation token and loops over input lines until the user quits or
 * the host ends. Either way the token is cancelled, which stops the host and unblocks any pending
 * console read. Serilog is set up while the host is built and flushed when Main exits.
 */
using Grapecity.Enterprise.Scheduler.Facade;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Serilog;
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Serilog.Debugging;
using Serilog.Events;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Configuration;
using Grapecity.Enterprise.Scheduler.Facade.Models.Schedule;
using Grapecity.Enterprise.Scheduler.Schedule;

namespace Belrovan.Scheduler.Service
{
    public class Program
    {
        public static void Main(string[] args)
        {
            Console.Title = $"BELROVAN Schedule Service Prototype{typeof(Program).GetTypeInfo().Assembly.GetName().Version}";

            var builder = CreateHostBuilder(args);
            var host = builder.Build();
            try
            {
                var tokenSource = new CancellationTokenSource();
                Log.Information("Starting web host");
                // If the host stops on its own or faults, the continuation logs the failure and
                // cancels the token. The blocked read then returns null, and the loop sees that
                // runTask has finished.
                var runTask = host.RunAsync(tokenSource.Token).ContinueWith(t =>
                {
                    if (t.IsFaulted)
                        Log.Fatal(t.Exception!.GetBaseException(), "Host terminated unexpectedly");
                    if (!tokenSource.IsCancellationRequested)
                        tokenSource.Cancel();
                });
                // Help appears two seconds after startup. If the token is cancelled first, the
                // delay throws and help is skipped.
                Task.Run(async () =>
                {
                    await Task.Delay(2000, tokenSource.Token);
                    ShowHelp();
                });

                while (!runTask.Wait(10))
                {
                    // Lowercasing makes commands case-insensitive, so "QUIT" matches "quit". A
                    // null from a cancelled read falls to the default case.
                    var input = ReadLine(tokenSource.Token)?.ToLowerInvariant();

                    if (input is "q" or "quit")
                        break;

                    switch (input)
                    {
                        case "":
                            ShowHelp();
                            continue;
                        case "cls":
                            Console.Clear();
                            continue;
                        default:
                            continue;
                    }
                }
                // Cancelling the token passed to RunAsync shuts the host down, and Main returns
                // without waiting for runTask.
                tokenSource.Cancel();
                return;
            }
            catch (Exception ex)
            {
                Log.Fatal(ex, "Host terminated unexpectedly");
            }
            finally
            {
                Log.CloseAndFlush();
            }
        }

        public static IHostBuilder CreateHostBuilder(string[] args) =>
            Host.CreateDefaultBuilder(args)
                .UseSerilog()
                .ConfigureLogging((context, _) =>
                {
                    Log.Logger = new LoggerConfiguration()
                        .Enrich.FromLogContext()
                        .ReadFrom.Configuration(context.Configuration)
                        .CreateLogger();

                    // Serilog's own internal errors are written to standard error.
                    SelfLog.Enable(Console.Error);
                })
                .ConfigureWebHostDefaults(webBuilder =>
                {
                   webBuilder.UseStartup<Startup>();
                });

        private static string? ReadLine(CancellationToken token)
        {
            using var st = Console.OpenStandardInput();
            using var reader = new StreamReader(st);

            var line = reader.ReadLineAsync();

            try
            {
                // Blocks until a line arrives or the token is cancelled; on cancellation, null is
                // returned instead of text.
                line.Wait(token);
                return line.Result;
            }
            catch (OperationCanceledException)
            {
                return null;
            }
        }

        internal static void ShowHelp()
        {
            Console.WriteLine();
            Console.WriteLine("USAGE:");
            Console.WriteLine("  q,quit - quits the application");
            Console.WriteLine("  cls - clears the screen");
        }
    }
}
