/*
 * Starts the web server host and runs a small console command loop beside it, both tied to one
 * shared cancellation source. Main configures logging, an optional cross-server startup lock,
 * Kestrel listeners and a database version check, then passes the builder to BuildAndRunHost,
 * which builds, starts and disposes the host. When the host task ends, its continuation cancels
 * the shared source, which stops the console read. When the user quits, Main cancels it, which
 * ends the host's shutdown wait. The static Context and LockReleaser are set by builder callbacks
 * and read later by BuildAndRunHost, so Build must run those callbacks first.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Server.Kestrel.Core;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Hosting;
using Npgsql;
using Serilog;
using Serilog.Configuration;
using Serilog.Core;
using Serilog.Debugging;
using Serilog.Sinks.File;
using Serilog.Sinks.SystemConsole.Themes;
using Grapecity.Enterprise.Server.Services;
using GrapeCity.Enterprise.Identity.Extensions;
using GrapeCity.Enterprise.Storage;
using GrapeCity.Enterprise.Storage.Facade.Exceptions;
using Microsoft.Extensions.DependencyInjection;
using MySqlConnector;
using StackExchange.Profiling.Internal;
using Microsoft.Extensions.DependencyModel;
using Microsoft.Extensions.Logging;
using Serilog.Events;
using System.Runtime.Loader;
using System.Reflection;
using Grapecity.Enterprise.Server.Helpers;



namespace Grapecity.Enterprise.Server;

public class Program
{
    /// <summary>
    /// Lists the commands the loop in Main accepts; also shown when an empty line is entered.
    /// </summary>
    internal static void PrintUsage()
    {
        Console.WriteLine();
        Console.WriteLine("USAGE:");
        Console.WriteLine("  q,quit - quits the application");
        Console.WriteLine("  cls - clears the screen");
    }

    /// <summary>
    /// Set by the ConfigureLogging callback during Build and used right after Build for identity
    /// setup; it is null before that.
    /// </summary>
    private static HostBuilderContext Context;

    /// <summary>
    /// 程序入口
    /// </summary>
    public static int Main(string[] args)
    {
        // The window title carries the entry assembly version, read through reflection.
        Console.Title = $"BELROVAN Server {typeof(Program).GetTypeInfo().Assembly.GetName().Version}";
        var hostBuilder = Host.CreateDefaultBuilder(args)
            .UseSerilog()
            .ConfigureLogging((context, _) =>
             {
                 Context = context;
                 // Flushes the bootstrap console and file logger from BuildAndRunHost, then
                 // replaces it with one read from configuration that stamps each event with the
                 // current correlation id as CorrId.
                 Log.CloseAndFlush();
                 Log.Logger = new LoggerConfiguration().Enrich.FromLogContext()
                     .Enrich.WithDynamicProperty("CorrId", CorrelationContext.GetCorrelationId)
                     .ReadFrom.Configuration(context.Configuration)
                     .CreateLogger();
                 // Serilog's own internal errors, such as bad sink settings, go to standard error.
                 SelfLog.Enable(Console.Error);
             })
            .ConfigureServices((context, services) =>
            {
                var configuration = context.Configuration;
                // Only a value that parses as true enables this; missing or malformed values count
                // as false.
                var enableMultipleServers = bool.TryParse(configuration[ConfigurationKeys.EnableMultipleServers], out var val) && val;
                if (enableMultipleServers)
                {
                    var distributedLock = DistributedLock.FromConfiguration(configuration);
                    var cancellationToken = _progCancSource.Token;
                    Log.Information("Waiting to acquire a distributed lock");
                    // Blocks service setup until the lock is obtained or the program token is
                    // cancelled. The releaser is kept in a static field so BuildAndRunHost can
                    // release it once the host has started.
                    LockReleaser = distributedLock.Lock("ServerInitialize", cancellationToken).Result;

                    // Renews the lock every 10 seconds and stops once the program token is
                    // cancelled or a refresh reports failure.
                    var _ = Task.Run(async () =>
                    {
                        while (!cancellationToken.IsCancellationRequested)
                        {
                            if (!LockReleaser.Refresh())
                                return;
                            await Task.Delay(10000, cancellationToken);
                        }
                    });
                }
            })
            .ConfigureWebHostDefaults(webBuilder =>
            {
                webBuilder.ConfigureKestrel((context, serverOptions) =>
                {
                    // Lets request code do blocking reads and writes on the request and response
                    // streams, which Kestrel rejects by default.
                    serverOptions.AllowSynchronousIO = true;
                    // Keeps the floor at 10 bytes per second but allows a one-hour grace period
                    // before a slow response is cut off.
                    serverOptions.Limits.MinResponseDataRate = new MinDataRate(10, TimeSpan.FromHours(1));
                    serverOptions.AddServerHeader = false;
                    var enableHttps = context.Configuration["BuiltInHttps:EnableBuiltInHttps"];

                    // Off unless the value is "true" in any letter case; when off, no explicit
                    // listeners are added here.
                    if (string.Equals(enableHttps, "true", StringComparison.OrdinalIgnoreCase))
                    {
                        var healthCheckUrl = context.Configuration["HealthCheckUrl"];
                        // Default health-check port. If HealthCheckUrl is set, only its port is
                        // used, and the listener still binds to loopback without TLS.
                        var port = 51910;
                        if (!string.IsNullOrEmpty(healthCheckUrl))
                        {
                            Uri uri = new Uri(healthCheckUrl);
                            port = uri.Port;
                        }
                        serverOptions.Listen(IPAddress.Loopback, port);

                        var enableHttpsDefaultPort = context.Configuration["BuiltInHttps:EnableHttpsDefaultPort"];
                        var certificatePath = context.Configuration["BuiltInHttps:Certificate:Path"];
                        var certificatePassword = context.Configuration["BuiltInHttps:Certificate:Password"];
                        if (string.Equals(enableHttpsDefaultPort, "true", StringComparison.OrdinalIgnoreCase))
                        {
                            serverOptions.Listen(IPAddress.Any, 443, listenOptions =>
                            {
                                listenOptions.UseHttps(certificatePath, certificatePassword);
                            });
                        }
                        else
                        {
                            // ASPNETCORE_URLS wins over urls. If neither is set, only the loopback
                            // listener exists.
                            var urls = context.Configuration["ASPNETCORE_URLS"] ?? context.Configuration["urls"];
                            if (!string.IsNullOrWhiteSpace(urls))
                            {
                                var currentUrls = urls.Split(";", StringSplitOptions.RemoveEmptyEntries);
                                var currentUrl = currentUrls.First();
                                var actualPort = new Uri(currentUrls.First().Replace("*", "localhost")).Port;

                                serverOptions.Listen(IPAddress.Any, actualPort, listenOptions =>
                                {
                                    listenOptions.UseHttps(certificatePath, certificatePassword);
                                });
                            }
                        }
                    }
               })
               .ConfigureServices((context, builder) =>
                {
                   // Runs during host build, so a bad storage type or an old Postgres server stops
                   // startup before the app runs.
                   ValidateDatabaseConnection(context);
               })
               .UseStartup<Startup>();
            })
            .ConfigureAppConfiguration(builder =>
            {
                builder.AddRedisIfNeed();
            });
        var cancSource = _progCancSource;
        try
        {
            // The continuation runs whether the host task succeeds, faults or is cancelled. It
            // cancels the shared source, which ends the console read and the loop below.
            var _ = BuildAndRunHost(hostBuilder, cancSource.Token)
                .ContinueWith(t => { if (!cancSource.IsCancellationRequested) cancSource.Cancel(); });
            // Usage appears after two seconds so startup logs come first; cancelling before then
            // skips it.
            var tmp = Task.Run(async () =>
                {
                    await Task.Delay(2000, cancSource.Token);
                    PrintUsage();
                });

            var quit = false;
            // Polls the host task for 10 ms each pass, so the loop exits by itself once the host
            // has stopped.
            while (!quit && !_.Wait(10))
            {
                var cmdLine = ReadLine(cancSource.Token)?.ToLowerInvariant();
                switch (cmdLine)
                {
                    default:
                        continue;
                    // Null means cancellation or end of input; breaking lets the loop condition
                    // decide whether to continue.
                    case null:
                        break;
                    case "":
                        PrintUsage();
                        continue;
                    case "q":
                    case "quit":
                        quit = true;
                        break;
                    case "cls":
                        Console.Clear();
                        break;
                }
            }
            // Cancelling makes the host's shutdown wait throw, which BuildAndRunHost swallows
            // before disposing the host.
            cancSource.Cancel();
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
    /// Opens a fresh standard-input stream and reader on each call and waits on the read with the
    /// token. Cancellation returns null, as end of input does, and the stream is disposed either
    /// way.
    /// </summary>
    private static string? ReadLine(CancellationToken token)
    {
        using var s = Console.OpenStandardInput();
        using var reader = new StreamReader(s);
        var readLnTask = reader.ReadLineAsync();

        try
        {
            readLnTask.Wait(token);
            return readLnTask.Result;
        }
        catch (OperationCanceledException)
        {
            return null;
        }
    }

    /// <summary>
    /// 生成并运行主机
    /// </summary>
    private static async Task BuildAndRunHost(IHostBuilder hostBuilder, CancellationToken cancellationToken)
    {
        IHost? host = null;
        // Records whether the lock was already released, so the finally block releases it only
        // once.
        var lockReleased = false;
        try
        {
            // Console and daily rolling file logger covering Build until Main's ConfigureLogging
            // callback replaces it. Each file is capped at 1 GiB (1073741824 bytes), and 31 files
            // are kept.
            Log.Logger = new LoggerConfiguration()
                .WriteTo.Console(outputTemplate: "[{Timestamp:HH:mm:ss} {Level:u3}] {Message:lj}{NewLine}{Exception}")
                .WriteTo.File(GetLogPath(), rollingInterval: RollingInterval.Day, retainedFileCountLimit: 31, outputTemplate: "{Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz} [{Level:u3}] {Message:lj}{NewLine}{Exception}", fileSizeLimitBytes: 1073741824)
                .CreateLogger();
            host = hostBuilder.Build();
            Log.Debug("Starting web host");
            // Must come after Build, because Build is what sets Context.
            host.ConfigureIdentityService(Context, true);

            await host.StartAsync(cancellationToken);
            // The lock is held through Build and StartAsync and released as soon as the host has
            // started. In single-server mode this is the no-op default.
            LockReleaser.Dispose();
            lockReleased = true;
            await host.WaitForShutdownAsync(cancellationToken);
        }
        catch (OperationCanceledException)
        {
            // ignore operation canceled exceptions.
        }
        catch (Exception e)
        {
            // Rethrown after logging; Main's continuation still cancels the shared source.
            Log.Fatal(e, "failed to build and run host");
            throw;
        }
        finally
        {
            // Covers a failure or cancellation before start completes, so the lock is not kept
            // after this method ends.
            if (!lockReleased)
                LockReleaser.Dispose();
            if (host is IAsyncDisposable asyncDisposable)
            {
                await asyncDisposable.DisposeAsync();
            }
            else
            {
                host?.Dispose();
            }
        }
    }

    /// <summary>
    /// The environment variable names mirror the Serilog configuration keys for the second sink,
    /// first in the direct form and then nested under configure. Otherwise the path is relative to
    /// the working directory.
    /// </summary>
    private static string GetLogPath()
    {
        var logPath = Environment.GetEnvironmentVariable("Serilog:WriteTo:1:Args:path");
        if (!string.IsNullOrEmpty(logPath))
        {
            return logPath;
        }

        logPath = Environment.GetEnvironmentVariable("Serilog:WriteTo:1:Args:configure:0:Args:path");
        if (!string.IsNullOrEmpty(logPath))
        {
            return logPath;
        }

        logPath = "logs/server.log";
        return logPath;
    }

    private static void ValidateDatabaseConnection(WebHostBuilderContext context)
    {
        var config = context.Configuration;
        // Storage type names match case-insensitively; a missing or unknown value fails startup.
        if (!Enum.TryParse<StorageEngineDatabaseType>(config[ConfigurationKeys.Storage_StorageType], true, out StorageEngineDatabaseType storageType))
        {
            throw new StorageInternalException("Configuration[Storage:StorageType] is invalid.");
        }
        const int versionToCheck = 10;

        if (storageType == StorageEngineDatabaseType.Postgres)
        {
            // Ensures backwards compatibility for storing DateTime in Utc.
            // https://www.npgsql.org/efcore/mapping/datetime.html?tabs=dotnet6#using-datetime-with-kindutc-for-timestamp-with-time-zone
            AppContext.SetSwitch("Npgsql.EnableLegacyTimestampBehavior", true);
            string connectionString = config[ConfigurationKeys.Storage_ConnectionString];
            // Connects to the postgres database instead of the configured one, so the check does
            // not depend on the application database already existing.
            var connectionBuilder = new NpgsqlConnectionStringBuilder(connectionString)
            {
                Database = "postgres"
            };
            using (var connection = new NpgsqlConnection(connectionBuilder.ConnectionString))
            {
                connection.Open();
                using var command = connection.CreateCommand();
                command.CommandText = "show server_version";
                using (var reader = command.ExecuteReader())
                {
                    reader.Read();
                    var versionStr = reader.GetString(0);

                    // Only the part before the first dot is compared. "9.6.24" gives 9 and fails;
                    // "14.5" gives 14 and passes. A leading part that is not an integer skips the
                    // check.
                    if (!string.IsNullOrWhiteSpace(versionStr) && int.TryParse(versionStr.Split('.')[0], out var version) && version < versionToCheck)
                    {
                        throw new Exception($"The minimum version of the supported Postgres database is {versionToCheck}, but the specified Postgres database version is {versionStr}.");
                    }
                }
            }
        }
    }


    /// <summary>
    /// One source shared by the lock wait, the lock refresher, the host run and the console loop;
    /// nothing here resets it after cancellation.
    /// </summary>
    public static CancellationTokenSource _progCancSource = new();

    /// <summary>
    /// No-op releaser by default; replaced only when multiple servers are enabled.
    /// </summary>
    private static ILockReleaser LockReleaser = DistributedLock.NullLockReleaser;
}
