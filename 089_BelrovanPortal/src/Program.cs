/*
 * Builds a generic host that uses Serilog, the Startup class and custom Kestrel listeners, then
 * runs it. The ConfigureLogging callback stores the builder context in a static field while Build
 * runs, which is why Main can read configuration from it only after Build returns. Depending on
 * "IdentityServer:Provider", the identity service is set up with false for "Server" or true for
 * "Portal"; for any other value it is skipped. When built-in HTTPS is enabled, Kestrel opens a
 * plain health-check listener on loopback and then HTTPS listeners, either on port 443 or on the
 * ports found in the configured URLs.
 */
using System;
using System.Net;
using System.Reflection;
using GrapeCity.Enterprise.Identity.Extensions;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Server.Kestrel.Core;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Serilog;

namespace Belrovan.Portal
{
    public static class Program
    {
        /// <summary>
        /// Remains null until Build invokes the logging callback.
        /// </summary>
        private static HostBuilderContext Context;
        public static void Main(string[] args)
        {
            Console.Title = "BELROVAN Portal v." + typeof(Program).GetTypeInfo().Assembly.GetName().Version.ToString(); ;

            var builder = CreateWebHostBuilder(args);
            var host = builder.Build();

            var provider = Context.Configuration["IdentityServer:Provider"];
            if (string.Equals(provider, "Server", StringComparison.OrdinalIgnoreCase))
            {
                host.ConfigureIdentityService(Context, false);
            }
            else if (string.Equals(provider, "Portal", StringComparison.OrdinalIgnoreCase))
            {
                host.ConfigureIdentityService(Context, true);
            }


            host.Run();
        }

        public static IHostBuilder CreateWebHostBuilder(string[] args)
        {
            var builder = Host.CreateDefaultBuilder(args)
                .UseSerilog()
                .ConfigureWebHostDefaults(webBuilder =>
                {
                    webBuilder.UseStartup<Startup>();

                    webBuilder.ConfigureKestrel((context, serverOptions) =>
                    {
                        // Without this, Kestrel throws when code reads or writes the request or
                        // response body synchronously.
                        serverOptions.AllowSynchronousIO = true;

                        //这里参考AspNetCoreModule的内置HTTPS处理思路进行了实现
                        var enableBuiltInHttps = context.Configuration["BuiltInHttps:EnableBuiltInHttps"];
                        if (string.Equals(enableBuiltInHttps, "true", StringComparison.OrdinalIgnoreCase))
                        {                                                        
                            //健康检查端口：如果[健康检查URL]没有被设置，则默认监听51910，否则更改为[健康检查URL]中的端口号。
                            var healthUrl = context.Configuration["HealthCheckUrl"];
                            int healthPort = HandleHealthUrl(healthUrl);

                            // The health port binds to loopback only and gets no UseHttps, so it
                            // serves plain HTTP to local callers.
                            serverOptions.Listen(IPAddress.Loopback, healthPort);                            
                            SetHttpsListeners(serverOptions, context.Configuration);
                        }                        
                    });

                }).ConfigureLogging((context,_) =>
                {
                    Context = context;
                    Log.Logger = new LoggerConfiguration()
                        .Enrich.FromLogContext()
                        .ReadFrom.Configuration(context.Configuration)
                        .CreateLogger();
                });

                return builder;
        }

    private static int HandleHealthUrl(string healthUrl)
    {
        int healthPort = 51910;
        if (!string.IsNullOrEmpty(healthUrl))
        {
            // A malformed URL throws UriFormatException here, which aborts host configuration.
            var healthUri = new Uri(healthUrl);
            healthPort = healthUri.Port;
        }
        return healthPort;
    }

    private static void SetHttpsListeners(KestrelServerOptions serverOptions, IConfiguration configuration)
    {
        //这里没有根据启动参数[--port]进行设置，是因为没有找到能通用解析两种参数格式的方法
        //对于启动参数.使用参数[--ASPNETCORE_URLS]的方式，启动程序会把"ASPNETCORE_URLS"字符串作为变量名，去取环境变量中的值，故取不到启动参数值
        //对于启动参数.使用参数[--urls]的方式，目前试验为空值
        //故暂时没有其他方案获取到与IIS一致的启动端口配置
        var enableHttpsDefaultPort = configuration["BuiltInHttps:EnableHttpsDefaultPort"];
        if (string.Equals(enableHttpsDefaultPort, "true", StringComparison.OrdinalIgnoreCase))
        {
            // This listens on all interfaces, and the return means any configured URLs are ignored
            // in this mode.
            serverOptions.Listen(IPAddress.Any, 443, listenOptions =>
            {
                listenOptions.UseHttps(configuration["BuiltInHttps:Certificate:Path"], configuration["BuiltInHttps:Certificate:Password"]);
            });
            return;
        }

        // ASPNETCORE_URLS takes precedence over urls.
        string urlsEnvValue = configuration["ASPNETCORE_URLS"] ?? configuration["urls"] ?? "";//获取环境变量[ASPNETCORE_URLS]的值，代表启动urls
        // Without either setting, no URL-based listener is opened.
        string[] urlsArray = urlsEnvValue.Split(';');//处理形如"http://localhost:8000;https://localhost:8001"的值
        foreach (var url in urlsArray)
        {
            var portItems = url.Split(':');//用":"拆分开，形如："http"，"//localhost"，"8000"
            if (portItems.Length > 2 && int.TryParse(portItems[2], out int port))//从数组的最后取出port值
            {
                serverOptions.Listen(IPAddress.Any, port, listenOptions =>
                {
                    listenOptions.UseHttps(configuration["BuiltInHttps:Certificate:Path"], configuration["BuiltInHttps:Certificate:Password"]);
                });
            }
        }
    }
    }
}
