using System;
using System.Collections.Generic;
using Belrovan.Portal.Backend;
using Belrovan.Portal.Backend.Models;
using Belrovan.Portal.License;
using GrapeCity.Enterprise.Identity;
using GrapeCity.Enterprise.Identity.Extensions;
using Grapecity.Portal.Services;
using Microsoft.AspNetCore.Authentication.OpenIdConnect;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;

namespace Belrovan.Portal
{
    /// <summary>
    /// The portal's services and request pipeline: MVC pages, the sign-in through the identity
    /// server (or the identity service hosted here when IdentityServer:Provider is "Portal"), the
    /// concurrent-user licence, the hand-on of the server's endpoints and Swagger at swagger/portal.
    /// </summary>
    public class Startup
    {
        /// <summary>
        /// The server's endpoints and plug-in assets, loaded at start and again by Retry and
        /// ServerState; empty while the server cannot be reached.
        /// </summary>
        public static List<EndPoint> ProxyEndpoints { get; set; }

        public static List<AssetInfo> Assets { get; set; }

        public Startup(IConfiguration configuration, IWebHostEnvironment env)
        {
            Configuration = configuration;
            HostEnvironment = env;
        }

        public IConfiguration Configuration { get; }

        public IWebHostEnvironment HostEnvironment { get; }

        private bool HostsIdentityService =>
            string.Equals(Configuration["IdentityServer:Provider"], "Portal", StringComparison.OrdinalIgnoreCase);

        private bool EnableSwagger =>
            !string.Equals(Configuration["EnableSwagger"], "false", StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// The "PathBase" setting as "" or "/name".
        /// </summary>
        public static string GetPathBase(IConfiguration configuration)
        {
            var pathBase = configuration?["PathBase"];
            return string.IsNullOrWhiteSpace(pathBase) ? string.Empty : "/" + pathBase.Trim().Trim('/');
        }

        public void ConfigureServices(IServiceCollection services)
        {
            // The server as 002 writes it for the portal: Backend:Host (default localhost) and
            // Backend:Port; BackendClient's calls are made under the server's "api" path.
            var backendHost = string.IsNullOrEmpty(Configuration["Backend:Host"]) ? "localhost" : Configuration["Backend:Host"];
            BackendClient.BackendUrl = $"http://{backendHost}:{Configuration["Backend:Port"]}/api";

            services.AddControllersWithViews();
            services.AddSingleton<IConcurrenceProvider, ConcurrentProvider>();

            if (HostsIdentityService)
            {
                AddHostedIdentityService(services);
            }
            else
            {
                services.AddAuthentication(options =>
                    {
                        options.DefaultScheme = "Cookies";
                        options.DefaultChallengeScheme = OpenIdConnectDefaults.AuthenticationScheme;
                    })
                    .AddCookie("Cookies");
                services.AddAuthorizationPolicies();
            }
            services.AddAuthentication().AddOpenIdConnect(OpenIdConnectDefaults.AuthenticationScheme, ConfigureOpenIdConnect);

            if (EnableSwagger)
            {
                services.SetupSwaggerGen();
            }
        }

        private void ConfigureOpenIdConnect(OpenIdConnectOptions options)
        {
            var authority = Configuration["IdentityServer:Url"];
            options.SignInScheme = "Cookies";
            options.Authority = authority;
            options.RequireHttpsMetadata = authority != null && authority.StartsWith("https:", StringComparison.OrdinalIgnoreCase);
            options.ClientId = "http-portal";
            options.ClientSecret = GrapeCity.Enterprise.Identity.Services.SecretGenerator.ConstSecret;
            options.ResponseType = "code id_token";
            options.SaveTokens = true;
            options.GetClaimsFromUserInfoEndpoint = true;
            options.MapInboundClaims = false;
            foreach (var scope in new[] { "email", "server_portal", "storage", "scheduler", "cache", "offline_access" })
            {
                options.Scope.Add(scope);
            }
            options.TokenValidationParameters.NameClaimType = "name";
            options.TokenValidationParameters.RoleClaimType = "role";
        }

        public void Configure(IApplicationBuilder app)
        {
            var pathBase = GetPathBase(Configuration);
            if (!string.IsNullOrEmpty(pathBase))
            {
                app.UsePathBase(pathBase);
            }

            if (HostEnvironment.IsDevelopment())
            {
                app.UseDeveloperExceptionPage();
            }
            else
            {
                app.UseExceptionHandler("/Error");
            }

            ProxyEndpoints = BackendClient.EndPoints().GetAwaiter().GetResult();
            Assets = BackendClient.Assets().GetAwaiter().GetResult();

            app.UseStaticFiles();
            app.UseRouting();
            app.UseAuthentication();
            if (HostsIdentityService)
            {
                UseHostedIdentityService(app);
            }
            // Swagger answers before authorization, since the catch-all page route would claim
            // its addresses; the document itself hides its paths from non-admins.
            if (EnableSwagger)
            {
                app.UseSwaggerAndSwaggerUI();
            }
            app.UseMiddleware<ConcurrenceTokenValidateMiddleware>();
            app.UseBackendProxy();
            app.UseAuthorization();

            app.UseEndpoints(endpoints =>
            {
                endpoints.MapControllerRoute(name: "default", pattern: "{controller=Home}/{action=Index}/{id?}");
                endpoints.MapControllerRoute(name: "ErrorRoute", pattern: "Error", defaults: new { controller = "Home", action = "Error" });
                endpoints.MapControllerRoute(name: "NoConnectionRoute", pattern: "No-Connection", defaults: new { controller = "Home", action = "NoConnection" });
                endpoints.MapControllerRoute(name: "ServerInitializingRoute", pattern: "Initializing", defaults: new { controller = "Home", action = "Initializing" });
                endpoints.MapControllerRoute(name: "ConcurrenceCountInsufficientRoute", pattern: "ConcurrenceCountInsufficient", defaults: new { controller = "Home", action = "ConcurrenceCountInsufficient" });
                endpoints.MapControllerRoute(name: "ServerDisconnectedRoute", pattern: "ServerDisconnected", defaults: new { controller = "Home", action = "ServerDisconnected" });
                endpoints.MapControllerRoute(name: "RetryRoute", pattern: "Retry", defaults: new { controller = "Home", action = "Retry" });
                endpoints.MapControllerRoute(name: "ServerStateRoute", pattern: "ServerState", defaults: new { controller = "Home", action = "ServerState" });
                endpoints.MapControllerRoute(name: "LogoutRoute", pattern: "Logout", defaults: new { controller = "Logout", action = "Index" });
                endpoints.MapControllerRoute(name: "AdminPortalRoute", pattern: "Admin/{*spaUrl}", defaults: new { controller = "Admin", action = "Index" });
                endpoints.MapControllerRoute(name: "DocumentPortalIntegrationRoute", pattern: "Integration/{*spaUrl}", defaults: new { controller = "Integration", action = "Index" });
                endpoints.MapControllerRoute(name: "DocumentPortalRoute", pattern: "{*spaUrl}", defaults: new { controller = "Home", action = "Index" });
            });
        }

        #region Identity service hosted by the portal (IdentityServer:Provider = "Portal"), from 103

        private void AddHostedIdentityService(IServiceCollection services)
        {
            var identityRegion = Configuration["ProductEdition"] == "EN" ? IdentityRegion.US : IdentityRegion.CN;
            services.AddIdentityService(HostEnvironment, Configuration, identityRegion);
            services.AddSingleton<GrapeCity.Enterprise.Identity.Services.IIdentityCustomLanguageService, IdentityCustomLanguageService>();
        }

        private void UseHostedIdentityService(IApplicationBuilder app)
        {
            app.UseIdentityService(HostEnvironment, Configuration);
        }

        #endregion
    }
}
