/*
 * Wires the identity server into an ASP.NET Core host in three phases. AddIdentityService
 * registers services, the database context, IdentityServer stores, cookie and bearer
 * authentication and login-provider loaders. ConfigureIdentityService runs once the host is built:
 * it optionally migrates and seeds the database, then loads security and external login providers.
 * UseIdentityService adds localization, the HTTPS scheme rewrite, a bearer fallback,
 * IdentityServer, static files and session to the request pipeline. AddIdentityService must run
 * first, because it creates the provider-loader instances that the later phases resolve, and it
 * sets the process-wide region that the other methods read.
 */
using System;
using System.Collections.Generic;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using System.Security.Claims;
using System.Threading.Tasks;
using GrapeCity.Enterprise.Identity.Authentication.SSO;
using GrapeCity.Enterprise.Identity.Database;
using GrapeCity.Enterprise.Identity.Database.Initializer;
using GrapeCity.Enterprise.Identity.Database.Interfaces;
using GrapeCity.Enterprise.Identity.Database.Services;
using GrapeCity.Enterprise.Identity.ExternalLoginProvider;
using GrapeCity.Enterprise.Identity.IdentityServer;
using GrapeCity.Enterprise.Identity.Models;
using GrapeCity.Enterprise.Identity.Services;
using GrapeCity.Enterprise.Identity.Services.GoogleApis;
using GrapeCity.Enterprise.Identity.Services.License;
using GrapeCity.Enterprise.Identity.Utility;
using GSS.Authentication.CAS;
using GSS.Authentication.CAS.AspNetCore;
using Google.Apis.Gmail.v1;
using Google.Apis.Util.Store;
using IdentityServer4;
using IdentityServer4.Services;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authentication.Cookies;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Extensions;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Razor;
using Microsoft.AspNetCore.Mvc.ViewFeatures;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Http;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using Microsoft.IdentityModel.Logging;
using IdentityServer4.Validation;
using GrapeCity.Enterprise.Identity.Extensions.Security;
using Microsoft.AspNetCore.Authentication.OpenIdConnect;
using Microsoft.AspNetCore.DataProtection;
using Swashbuckle.AspNetCore.SwaggerGen;

namespace GrapeCity.Enterprise.Identity.Extensions
{
	/// <summary>
	/// IdentityServiceExtensions
	/// </summary>
	public static class IdentityServiceExtensions
	{
		/// <summary>
		/// Created directly inside AddIdentityService and registered as a singleton instance, so
		/// the container hands out this same object.
		/// </summary>
		private static IExternalLoginProviderLoadService _elps;
		/// <summary>
		/// Built from the hosting environment in AddIdentityService and registered as a singleton
		/// instance, the same way as _elps.
		/// </summary>
		private static IPasswordResettingSecurityTokenService _prsts;

		/// <summary>
		/// Host builder context.
		/// </summary>
		public static HostBuilderContext HostBuilderContext;

		/// <summary>
		/// Init database.
		/// </summary>
		/// <param name="serviceProvider">ServiceProvider</param>
		/// <param name="env">env</param>
		/// <param name="config">config</param>
		/// <returns>Task</returns>
		private static async Task InitializeDatabaseAsync(
			IServiceProvider serviceProvider,
			IHostEnvironment env,
			IConfiguration config)
		{
			// Taken from the root provider before the scope opens, so the logger factory outlives
			// the scoped context.
			var loggerFactory = serviceProvider.GetRequiredService<ILoggerFactory>();
			using (var scope = serviceProvider.CreateScope())
			{
				// The scoped ISDbContext forwards to the pooled provider-specific context
				// registered in AddIdentityService; disposing the scope returns it to the pool.
				var dbContext = scope.ServiceProvider.GetRequiredService<ISDbContext>();
				if (dbContext != null)
				{
					// If any migration is pending, all pending ones are applied. Otherwise
					// EnsureCreatedAsync builds the schema from the model, and does nothing when
					// the database already exists.
					var migrations = await dbContext.Database.GetPendingMigrationsAsync();
					if (migrations.Any())
					{
						await dbContext.Database.MigrateAsync();
					}
					else
					{
						// No migrations are built: the schema is made from the model.
						await dbContext.Database.EnsureCreatedAsync();
					}

					// Seeding runs only after the schema exists. The CN license seeding below runs
					// only in the CN region set by AddIdentityService.
					StorageInitializer.Initialize(dbContext, env, config, loggerFactory?.CreateLogger(typeof(StorageInitializer)));
					if (IdentityRegionHolder.IdentityRegion == IdentityRegion.CN)
					{
						CNLicenseInitializer.Initialize(dbContext, loggerFactory?.CreateLogger(typeof(CNLicenseInitializer)));
					}
				}
			}
		}

		/// <summary>
		/// Scan and load security providers.
		/// </summary>
		/// <param name="serviceProvider">ServiceProvider</param>
		/// <returns>Task</returns>
		private static async Task LoadSecurityProviders(IServiceProvider serviceProvider)
		{
			// GetService rather than GetRequiredService, so a host without this registration skips
			// the step instead of failing.
			var slps = serviceProvider.GetService<ISecurityProviderLoadService>();
			if (slps != null)
			{
				// Security providers are loaded with the flag false and external login providers
				// with true; both awaits finish before ConfigureIdentityService returns.
				await slps.LoadProvidersAsync(false);
			}
		}

		/// <summary>
		/// Scan and load external login providers.
		/// </summary>
		/// <param name="serviceProvider">ServiceProvider</param>
		/// <returns>Task</returns>
		private static async Task LoadExternalLoginProviders(IServiceProvider serviceProvider)
		{
			// Resolves the instance that AddIdentityService created and already used to add
			// controllers and Razor pages.
			var elps = serviceProvider.GetService<IExternalLoginProviderLoadService>();
			if (elps != null)
			{
				await elps.LoadProvidersAsync(true);
			}
		}

		/// <summary>
		/// Enable identity service to current web host.
		/// </summary>
		/// <param name="webHost">Web host</param>
		/// <param name="context">Host builder context</param>
		/// <param name="initDb">If initialize and update database or not</param>
		/// <returns>Web host object</returns>
		public static IHost ConfigureIdentityService(this IHost webHost, HostBuilderContext context, bool initDb = false)
		{
			// Stored in a public static field so code running outside dependency injection can
			// read the host context after this call.
			HostBuilderContext = context;
			if (initDb)
			{
				// Blocks on the async work; a failed migration or seed surfaces here as an
				// AggregateException and stops startup before any provider loads.
				InitializeDatabaseAsync(webHost.Services, context.HostingEnvironment, context.Configuration).Wait();
			}

			// Security providers load before external login providers, and both load whether or
			// not the database was initialized.
			LoadSecurityProviders(webHost.Services).Wait();
			LoadExternalLoginProviders(webHost.Services).Wait();

			return webHost;
		}

		/// <summary>
		/// Add identity service to current web host builder.
		/// </summary>
		/// <param name="services">Service collection</param>
		/// <param name="env">hosting environment</param>
		/// <param name="config">configuration </param>
		/// <param name="identityRegion">Identity region. CN or US</param>
		/// <param name="cookieEventsHandler">Cookie events handler on building cookie options.</param>
		/// <returns>Service collection</returns>
		/// <remarks>
		/// Replacing CookieAuthenticationOptions automatically, which behavior may conflict with cookieEventsHandler.OnSigningIn.
		/// </remarks>
		public static IServiceCollection AddIdentityService(
			this IServiceCollection services,
			IHostEnvironment env,
			IConfiguration config,
			IdentityRegion identityRegion,
			Action<CookieAuthenticationEvents> cookieEventsHandler = null)
		{
			// Set first because the license storage choice below and InitializeDatabaseAsync both
			// read this process-wide value.
			IdentityRegionHolder.IdentityRegion = identityRegion;
			// keep personal identifiable information like security tokens out of logs.
			IdentityModelEventSource.ShowPII = false;
			// A named client, so code can ask IHttpClientFactory for "identity-service" and get
			// clients from one managed handler pool.
			services.AddHttpClient("identity-service");
			services.AddAntiforgery(o => o.SuppressXFrameOptionsHeader = true);
			services.AddAuthorizationPolicies();

			// TryAdd keeps any ITokenService or IExtensionGrantValidator the host registered
			// earlier; these are only defaults.
			services.TryAddTransient<ITokenService, ISTokenService>();
			services.TryAddTransient<IExtensionGrantValidator, DelegationGrantValidator>();

			services.AddLocalization(options => { options.ResourcesPath = "Resources"; });
			// The custom binder provider goes in at index 0, so it is tried before the built-in
			// providers. TempData is kept in session, which is why AddSession and UseSession are
			// required.
			var mvcBuilder = services
				.AddMvc(options => options.ModelBinderProviders
					.Insert(0, new PreserveEmptyStringModelBinderProvider()))
				.AddViewLocalization(LanguageViewLocationExpanderFormat.Suffix)
				.AddDataAnnotationsLocalization()
				.AddSessionStateTempDataProvider();

			services.AddSession(options =>
			{
				// Session data is dropped after 30 seconds with no request.
				options.IdleTimeout = TimeSpan.FromSeconds(30);
				options.Cookie.Name = ".IdentityService.Session";
				options.Cookie.HttpOnly = true;
				options.Cookie.SecurePolicy = CookieSecurePolicy.SameAsRequest;
				options.Cookie.SameSite = SameSiteMode.Lax;
			});

			// Exactly one context type is pooled, with up to 1024 instances. A scoped ISDbContext
			// resolves that pooled context, so services depend only on the interface. All
			// providers use split queries, sending one SQL query per included collection.
			var providerEnum = config.GetDefaultISDbProvider();
			var connectionString = config["IdentityServer:ConnectionString"];
			switch (providerEnum)
			{
				case ISDbProviders.Postgres:
					services.AddDbContextPool<PostgresISDbContext>(
						options => options.UseNpgsql(connectionString,
							o => o.UseQuerySplittingBehavior(QuerySplittingBehavior.SplitQuery)), 1024);
					services.AddScoped<ISDbContext>(
						serviceProvider => serviceProvider.GetRequiredService<PostgresISDbContext>());
					break;
				case ISDbProviders.SqlServer:
					services.AddDbContextPool<SqlServerISDbContext>(
						options => options.UseSqlServer(connectionString,
							o => o.UseQuerySplittingBehavior(QuerySplittingBehavior.SplitQuery)), 1024);
					services.AddScoped<ISDbContext>(
						serviceProvider => serviceProvider.GetRequiredService<SqlServerISDbContext>());
					break;
				case ISDbProviders.MySql:
					services.AddDbContextPool<MySqlISDbContext>(
						options => options.UseMySql(connectionString, ServerVersion.AutoDetect(connectionString),
							o => o.UseQuerySplittingBehavior(QuerySplittingBehavior.SplitQuery)), 1024);
					services.AddScoped<ISDbContext>(
						serviceProvider => serviceProvider.GetRequiredService<MySqlISDbContext>());
					break;
				case ISDbProviders.Oracle:
					services.AddDbContextPool<OracleISDbContext>(
						options => options.UseOracle(connectionString,
							o => o.UseQuerySplittingBehavior(QuerySplittingBehavior.SplitQuery)), 1024);
					services.AddScoped<ISDbContext>(
						serviceProvider => serviceProvider.GetRequiredService<OracleISDbContext>());
					break;
				default:
					// Any provider value not listed stops registration, so the host fails at
					// startup rather than on the first query.
					throw new Exception("Unknown database provider detected.");
			}

			services.AddScoped<ITokenModelService, TokenModelService>();
			services.AddScoped<IApiResourceManagementService, ApiResourceManagementService>();
			services.AddScoped<IApiScopeManagementService, ApiScopeManagementService>();
			services.AddScoped<IApiResourceScopeManagementService, ApiResourceScopeManagementService>();
			services.AddScoped<IIdentityResourceManagementService, IdentityResourceManagementService>();
			services.AddScoped<IClientManagementService, ClientManagementService>();
			services.AddScoped<IExternalLoginProviderManagementService, ExternalLoginProviderManagementService>();
			services.AddScoped<IExternalUserManagementService, ExternalUserManagementService>();
			services.AddScoped<IExternalUserTokenManagementService, ExternalUserTokenManagementService>();
			services.AddScoped<ISecurityProviderManagementService, SecurityProviderManagementService>();
			services.AddScoped<IPermissionManagementService, PermissionManagementService>();
			services.AddScoped<IRoleManagementService, RoleManagementService>();
			services.AddScoped<IRoleMappingManagementService, RoleMappingManagementService>();
			services.AddScoped<IGroupManagementService, GroupManagementService>();
			services.AddScoped<ICustomizePropertyManagementService, CustomizePropertyManagementService>();
			services.AddScoped<IUserManagementService, UserManagementService>();
			services.AddScoped<IUserRoleManagementService, UserRoleManagementService>();
			services.AddScoped<IUserGroupManagementService, UserGroupManagementService>();
			services.AddScoped<IUserPropertyManagementService, UserPropertyManagementService>();
			services.AddScoped<IUserMappingManagementService, UserMappingManagementService>();
			services.AddScoped<ILoginLogManagementService, LoginLogManagementService>();
			services.AddScoped<IDataStore, GoogleDataStore>();
			services.AddScoped<ISystemConfigManagementService, SystemConfigManagementService>();
			services.AddScoped<IClaimMappingManagementService, ClaimMappingManagementService>();
			services.AddScoped<ITenantManagementService, TenantManagementService>();
			services.AddScoped<IResetPasswordManagementService, ResetPasswordManagementService>();
			services.AddScoped<IUserAvatarManagementService, UserAvatarManagementService>();

			services.AddScoped<ITrialInfoRegistrationService, TrialInfoRegistrationService>();
			// These notifier, mail sender and temp-data stores are singletons shared by all
			// requests, unlike the scoped management services above.
			services.AddSingleton<IIdentityNotifyCenter, IdentityNotifyCenter>();
			services.AddSingleton<IEmailSender, EmailSenderService>();

			services.AddSingleton<ITmpDataStore, TempDataStore>();

			// Only US gets the US license storage; CN and any other region value get the CN one.
			if (IdentityRegionHolder.IdentityRegion == IdentityRegion.US)
			{
				services.AddScoped<ILicenseStorageService, LicenseStorageServiceUS>();
			}
			else
			{
				services.AddScoped<ILicenseStorageService, LicenseStorageServiceCN>();
			}

			services.AddScoped<ILicenseInfoService, LicenseInfoService>();

			services.AddOidcStateDataFormatterCache();
			// Client and resource stores read from the database, and their results are cached in
			// memory for IdentityCacheHelper.DefaultExpiration. The RS256 signing key is persisted
			// to the file "is.jwk", so tokens stay valid across restarts while that file is kept.
			services.AddIdentityServer(options =>
				{
					options.Caching.ClientStoreExpiration = IdentityCacheHelper.DefaultExpiration;
					options.Caching.ResourceStoreExpiration = IdentityCacheHelper.DefaultExpiration;
				})
				.AddDeveloperSigningCredential(true, "is.jwk", IdentityServer4.IdentityServerConstants.RsaSigningAlgorithm.RS256)
				.AddInMemoryCaching()
				.AddClientStore<ClientStoreImpl>()
				.AddResourceStore<ResourceStoreImpl>()
				.AddResourceOwnerValidator<ResourceOwnerValidator>()
				.AddProfileService<UserProfileService>()
				.AddPersistedGrantStore<PersistedGrantStore>();

			// Registered before AddCookieAuthentication, whose options resolve this store to hold
			// authentication tickets on the server side.
			services.AddSingleton<ITicketStore, AuthTicketStore>();

			var ssoConfig = SSOConfigHelper.GetSSOConfig(config);
			var authority = config["IdentityServer:Url"];
			// All default schemes are the cookie scheme. The challenge goes to the SSO scheme only
			// when the SSO config exists and IsValid; otherwise the cookie handler's own challenge
			// applies.
			services.AddAuthentication(options =>
				{
					options.DefaultScheme = "Cookies";
					options.DefaultAuthenticateScheme = "Cookies";
					options.DefaultSignInScheme = "Cookies";
					if (ssoConfig != null && ssoConfig.IsValid())
					{
						options.DefaultChallengeScheme = ssoConfig.AuthScheme;
					}
				})
				.AddIdentityServerAuthentication(
					"Bearer",
					options =>
					{
						options.Authority = authority;
						// Derived from the authority URL: an https authority gives true, an http
						// authority gives false. A missing or relative IdentityServer:Url makes
						// the Uri constructor throw when these options are built.
						options.RequireHttpsMetadata = new Uri(authority).Scheme.Equals("https", StringComparison.OrdinalIgnoreCase);
						options.NameClaimType = "name";
						options.RoleClaimType = "role";
					})
				.AddCookieAuthentication("Cookies", config, ssoConfig, cookieEventsHandler)
				.AddSSO(config)
				.AddOAuthLogins(config);
			
			// Swagger is registered for every environment except one named exactly "Production".
			// XML comments are added only when Identity.xml sits beside the binaries.
			if (env.EnvironmentName != "Production")
			{
				services.AddSwaggerGen(c =>
				{
					c.SwaggerDoc("v1", new Microsoft.OpenApi.Models.OpenApiInfo { Title = "IdentityServiceApi", Version = "v1" });
					var filePath = System.IO.Path.Combine(AppContext.BaseDirectory, "Identity.xml");

					if (System.IO.File.Exists(filePath))
					{
						c.IncludeXmlComments(filePath, false);
					}
				});
			}

			// Load login providers.
			services.AddSingleton<ISecurityProviderLoadService, SecurityProviderLoadService>();

			// Built before the container exists because it must add controllers to mvcBuilder and
			// Razor pages to services during registration. The same instance is then registered,
			// and it is later loaded in ConfigureIdentityService.
			var elps = new ExternalLoginProviderLoadService(env, config, services);
			elps.LoadExternalControllers(mvcBuilder);
			elps.LoadExternalRazorPages(services);
			_elps = elps;
			services.AddSingleton<IExternalLoginProviderLoadService>(_elps);

			_prsts = new PasswordResettingSecurityTokenService(env);
			services.AddSingleton<IPasswordResettingSecurityTokenService>(_prsts);

			services.AddHostedService<TokenCleanupService>();
			services.AddHostedService<ExternalLoginProviderDataSyncingService>();

			services.AddScoped<ICustomVisualLicenseService, CustomVisualLicenseService>();

			// A missing or unparsable EnableMultipleServers value counts as false and selects the
			// in-memory cache. When true, a non-empty Redis config string is required, and
			// registration throws without one.
			bool supportSessionCache = bool.TryParse(config["EnableMultipleServers"], out var enable) && enable;
			if (supportSessionCache)
			{
				var newLifeRedisConfigString = config["Cache:DistributedMemoryCache:ConfigString"];
				if (string.IsNullOrEmpty(newLifeRedisConfigString))
				{
					throw new Exception($"Invalid redis config string configuration.");
				}

				services.AddSingleton<ICustomVisualLicenseCacheStoreService>(provider => new CustomVisualLicenseRedisCacheService(newLifeRedisConfigString));
			}
			else
			{
				services.AddSingleton<ICustomVisualLicenseCacheStoreService, CustomVisualLicenseMemoryCacheService>();
			}

			return services;
		}

		/// <summary>
		/// Moves the value of "w.ext_session_id" into "session_id". The old "session_id" is removed
		/// first because Items is a dictionary and Add throws on a duplicate key. An empty or
		/// absent value leaves the items untouched. The dictionary is changed in place.
		/// </summary>
		private static AuthenticationProperties ReplaceSessionId(AuthenticationProperties properties)
		{
			var sessionId = properties.Items.FirstOrDefault(i => i.Key == "w.ext_session_id").Value;

			if (!string.IsNullOrEmpty(sessionId))
			{
				properties.Items.Remove("w.ext_session_id");
				properties.Items.Remove("session_id");
				properties.Items.Add("session_id", sessionId);
			}

			return properties;
		}

		private static Task OnCookieSigningIn(CookieSigningInContext context)
		{
			// Only the first identity is checked. When its role claim type is not "role", a new
			// identity is built from that identity's claims alone, typed "name"/"role" and labeled
			// with the scheme name; any other identities are dropped.
			var principal = context.Principal.Identities.FirstOrDefault();
			if (principal != null && principal.RoleClaimType != "role")
			{
				var newIdentity = new ClaimsIdentity(
					context.Principal.Identities.First().Claims.ToArray(),
					context.Scheme.Name,
					"name",
					"role");
				context.Principal = new ClaimsPrincipal(newIdentity);
			}

			if (context.Properties != null)
			{
				ReplaceSessionId(context.Properties);
			}

			return Task.CompletedTask;
		}

		/// <summary>
		/// Reads the CAS base URL and logout URL once, when the options are built. The returned
		/// handler is reused for every sign-out.
		/// </summary>
		private static Func<CookieSigningOutContext, Task> BuildCookieSigningOutHandler(SSOConfig config)
		{
			var casUrl = new Uri(config.CasServerUrlBase);
			var logoutUrl = config.CasServerLogoutUrl;

			return context =>
			{
				var request = context.HttpContext.Request;
				var appPath = request.PathBase.HasValue ? request.PathBase.Value.TrimStart('/') : string.Empty;
				var returnUrl = $"{request.Scheme}://{request.Host}/{appPath}";

				// Without a configured logout URL, the target keeps the scheme, host, port and
				// path of CasServerUrlBase, adds "/logout", and passes the return URL as an
				// encoded service query. With one, its trailing slash is trimmed and "?service="
				// plus the raw return URL is appended.
				var redirectUrl = string.IsNullOrWhiteSpace(logoutUrl)
					? UriHelper.BuildAbsolute(
						casUrl.Scheme,
						new HostString(casUrl.Host, casUrl.Port),
						casUrl.LocalPath,
						"/logout",
						QueryString.Create("service", returnUrl))
					: logoutUrl.TrimEnd('/') + "?service=" + returnUrl;

				var redirectContext = new RedirectContext<CookieAuthenticationOptions>(
					context.HttpContext,
					context.Scheme,
					context.Options,
					context.Properties,
					redirectUrl);

				// The status is set before the RedirectToLogout event, which receives the CAS URL
				// and decides how the client is sent there.
				context.Response.StatusCode = StatusCodes.Status204NoContent;
				context.Options.Events.RedirectToLogout(redirectContext);
				
				return Task.CompletedTask;
			};
		}

		/// <summary>
		/// Method for authenticationBuilder adding CookieAuthentication.
		/// </summary>
		/// <param name="authBuilder">authenticationBuilder</param>
		/// <param name="cookieScheme">the cookieScheme to config</param>
		/// <param name="ssoConfig">the sso config</param>
		/// <param name="cookieEventsHandler">Cookie events handler on building cookie options.</param>
		/// <param name="config">config</param>
		/// <returns>calculated authenticationBuilder</returns>
		/// <remarks>
		/// Replacing CookieAuthenticationOptions automatically, which behavior may conflict with cookieEventsHandler.OnSigningIn.
		/// </remarks>
		private static AuthenticationBuilder AddCookieAuthentication(
			this AuthenticationBuilder authBuilder,
			string cookieScheme,
			IConfiguration config,
			SSOConfig ssoConfig,
			Action<CookieAuthenticationEvents> cookieEventsHandler = null)
		{
			return authBuilder.AddCookie(cookieScheme, options =>
				{
					// Points the cookie session store at the registered ITicketStore, so the
					// ticket is kept by that store.
					options.SessionStore = authBuilder.Services.BuildServiceProvider().GetRequiredService<ITicketStore>();

					//// Cookie share.
					var shareCookieCfg = config["Cookie:ShareCookie"];
					// Sharing turns on only for a value that parses as true. A missing cookie name
					// falls back to a fixed default, and a missing domain stays null, which scopes
					// the cookie to the current host.
					if (!string.IsNullOrEmpty(shareCookieCfg) && bool.TryParse(shareCookieCfg, out var shareCookie) && shareCookie)
					{
						var cookieName = config["Cookie:CookieName"];
						if (string.IsNullOrEmpty(cookieName))
						{
							cookieName = "cyravex.sc";
						}

						var cookieDomain = config["Cookie:CookieDomain"];
						if (string.IsNullOrEmpty(cookieDomain))
						{
							cookieDomain = null;
						}

						// Normalized to exactly 16 characters: an empty value becomes 16 'a's, a
						// short one is padded with 'a' (e.g. 10 characters plus 6), and a long one
						// is cut to its first 16.
						var dataProtectionKey = config["Cookie:DataProtectionKey"];
						if (string.IsNullOrEmpty(dataProtectionKey))
						{
							dataProtectionKey = new string('a', 16);
						}
						else if (dataProtectionKey.Length < 16)
						{
							dataProtectionKey += new string('a', 16 - dataProtectionKey.Length);
						}
						else if (dataProtectionKey.Length > 16)
						{
							dataProtectionKey = dataProtectionKey.Substring(0, 16);
						}

						options.Cookie.Name = cookieName;
						options.Cookie.Domain = cookieDomain;
						// The same key feeds both the data protection provider and the ticket
						// format, so cookie tickets are written and read with that one key.
						options.DataProtectionProvider = new PlainTextDataProtectionProvider(dataProtectionKey);
						options.TicketDataFormat = new SecureDataFormat<AuthenticationTicket>(
							new AuthenticationTicketSerializer(),
							new PlainTextDataProtector(dataProtectionKey));
					}

					//// Parse samesite attributes.
					var cookieSameSite = config["Cookie:SameSite"];
					// Enum.TryParse is case-sensitive here, so only exact names such as "Strict"
					// or "None" apply; anything else, or a missing value, gives Lax.
					if (!string.IsNullOrEmpty(cookieSameSite) && Enum.TryParse(cookieSameSite, out SameSiteMode sameSiteMode))
					{
						options.Cookie.SameSite = sameSiteMode;
					}
					else
					{
						options.Cookie.SameSite = SameSiteMode.Lax;
					}

					// Only "true" in any letter case forces the Secure flag; any other value
					// follows the request scheme.
					options.Cookie.SecurePolicy = config["Cookie:Secure"]?.ToLower() == "true" ? CookieSecurePolicy.Always : CookieSecurePolicy.SameAsRequest;
					options.SlidingExpiration = false;
					// A new events object replaces any earlier one, so the host must customize
					// events through cookieEventsHandler, which runs last and can override
					// OnSigningIn or OnSigningOut.
					options.Events = new CookieAuthenticationEvents
					{
						OnSigningIn = OnCookieSigningIn
					};

					// The CAS sign-out redirect is added only when SSO is valid, the protocol is
					// CAS, and single logout is enabled.
					if (ssoConfig != null && ssoConfig.IsValid()
						&& ssoConfig.AuthProtocol == SSOAuthProtocol.CAS && ssoConfig.EnableSLO)
					{
						options.Events.OnSigningOut = BuildCookieSigningOutHandler(ssoConfig);
					}

					cookieEventsHandler?.Invoke(options.Events);
				});
		}

		/// <summary>
		/// Enable identity service to current application builder.
		/// </summary>
		/// <param name="app">Application builder</param>
		/// <param name="env">hosting environment</param>
		/// <param name="config">Configuration</param>
		/// <returns>Applicaion builder object.</returns>
		public static IApplicationBuilder UseIdentityService(this IApplicationBuilder app, IHostEnvironment env, IConfiguration config)
		{
			// The first entry, "en", is the default culture. Requests asking for any culture
			// outside these four fall back to it.
			var supportCultures = new string[] { "en", "zh", "pl", "es" };
			var localizationOptions = new RequestLocalizationOptions()
				.SetDefaultCulture(supportCultures[0])
				.AddSupportedCultures(supportCultures)
				.AddSupportedUICultures(supportCultures);
			app.UseRequestLocalization(localizationOptions);

			if (config.GetValue<bool>("RequireHttps"))
			{
				// Runs before every later middleware, so redirects and URLs generated downstream
				// use https even behind a proxy that ends TLS.
				app.Use(async (context, next) =>
				{
					context.Request.Scheme = "https";
					await next();
				});
			}

			// Gives requests with no authenticated user a second try with the Bearer scheme,
			// setting User on success. Any exception from that attempt is swallowed, and the
			// request goes on unauthenticated.
			app.Use(async (context, next) =>
			{
				try
				{
					if (!context.User.Identity.IsAuthenticated)
					{
						var authResult = await context.AuthenticateAsync("Bearer");
						if (authResult?.Principal != null)
						{
							context.User = authResult.Principal;
						}
					}
				}
				catch
				{
				}

				await next();
			});

			// IdentityServer comes before static files and session in the pipeline. Session must
			// be in the pipeline because TempData is stored in it.
			app.UseIdentityServer()
				.UseStaticFiles()
				.UseSession();
			if (env.EnvironmentName != "Production")
			{
				SwaggerService.UseSwaggerAndSwaggerUI(app);
			}

			return app;
		}

		/// <summary>
		/// Register custom roles.
		/// </summary>
		/// <param name="app">ApplicationBuilder</param>
		/// <param name="customRoles">custom roles.</param>
		/// <returns>IApplicationBuilder</returns>
		public static IApplicationBuilder RegisterCustomRoles(this IApplicationBuilder app, IEnumerable<CustomRole> customRoles)
		{
			// Blocks until the custom roles are loaded. A null list counts as empty. Any failure
			// is logged under "CustomRoles" and not rethrown, so startup continues either way.
			var loggerFactory = app.ApplicationServices.GetRequiredService<ILoggerFactory>();
			var logger = loggerFactory.CreateLogger("CustomRoles");
			using (var scope = app.ApplicationServices.CreateScope())
			{
				try
				{
					var permissionManagementService = scope.ServiceProvider.GetRequiredService<IPermissionManagementService>();
					permissionManagementService.LoadCustomRolesAsync(customRoles ?? Enumerable.Empty<CustomRole>()).Wait();
					logger.LogInformation("Register custom roles finished.");
				}
				catch (Exception ex)
				{
					logger.LogError(ex, "Register custom roles failed.");
				}
			}

			return app;
		}
	}
}
