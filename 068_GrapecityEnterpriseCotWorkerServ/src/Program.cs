using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using Grapecity.Enterprise.WorkerApp;
using Microsoft.AspNetCore;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Serilog;

namespace Grapecity.Enterprise.CotWorker
{
    public class Program
    {
        /// <summary>
        /// Registers with the server as the "cot" worker and runs the COT tasks the scheduler hands
        /// it until "q" is typed or the process is stopped.
        /// </summary>
        public static int Main(string[] args)
        {
            var configuration = new ConfigurationBuilder()
                .SetBasePath(AppContext.BaseDirectory)
                .AddJsonFile("appsettings.json", optional: true)
                .AddEnvironmentVariables()
                .AddCommandLine(args)
                .Build();
            Log.Logger = new LoggerConfiguration().ReadFrom.Configuration(configuration).CreateLogger();
            try
            {
                using var stop = new CancellationTokenSource();
                Console.CancelKeyPress += (_, e) => { e.Cancel = true; stop.Cancel(); };
                using var sigterm = PosixSignalRegistration.Create(PosixSignal.SIGTERM, c => { c.Cancel = true; stop.Cancel(); });
                var host = WebHost.CreateDefaultBuilder(args)
                    .UseConfiguration(configuration)
                    .ConfigureServices(services => services.AddSerilog())
                    .UseStartup<Startup>()
                    .Build();
                // "q" typed at the console stops the worker; the input is read beside it.
                Task.Run(() =>
                {
                    string cmd;
                    while ((cmd = Console.ReadLine()?.ToLowerInvariant()) != null)
                    {
                        if (cmd == "q" || cmd == "quit")
                        {
                            stop.Cancel();
                        }
                    }
                });
                host.RunWorker(new[] { "cot" }, stop.Token).GetAwaiter().GetResult();
            }
            catch (Exception e)
            {
                Log.Fatal(e, "Host terminated unexpectedly");
                return 1;
            }
            finally
            {
                Log.CloseAndFlush();
            }
            return 0;
        }
    }
}
