/*
 * Defines the GraphQL object type for a storage user. Some fields read the source user directly
 * (key, friendly name, roles, and email from a DbUser), some read the UserInfo envelope kept in
 * the user's ExtendedInfo, and the tenant, provider and full-name fields read claims of the
 * request's user from the query context rather than the source. The theme fields go through
 * GetTheme, which uses the personal theme only when configuration allows it and otherwise falls
 * back to GetOrgOrSystemTheme.
 */
using System.Net.Http;
using System.Net.Http.Json;
using System.Security.Claims;
using GraphQL.Types;
using Grapecity.Enterprise.Server.GraphQL;
using Grapecity.Enterprise.Server.Services;
using Grapecity.Enterprise.Server.Storage;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using GrapeCity.Enterprise.Storage.Extension;


namespace Grapecity.Enterprise.Server.Controllers.GraphQl
{
    public class UserType : ObjectGraphType<GrapeCity.Enterprise.Storage.Facade.IUser>
    {
        /// <summary>
        /// Claim types looked up on the request user's claims by the tenant, security provider and
        /// full-name fields.
        /// </summary>
        const string _tenantIdClaim = "tenant$id";
        const string _tenantNameClaim = "tenant$name";
        const string _securityProviderClaim = "idp";

        const string _fullNameClaim = "full_name";

        const string _languagePreference = "language_preference";

        public UserType()
        {
            Field<StringGraphType>("id",
                "Unique user identifier",
                resolve: x => x.Source.Key);

            Field<StringGraphType>("name",
                "User friendly user name",
                resolve: x => x.Source.FriendlyName);

            Field<StringGraphType>("email",
                "User email address",
                resolve: x => (x.Source as DbUser).Email);
            Field<ListGraphType<StringGraphType>>("roles",
                "User roles",
                resolve: x => x.Source.Roles);
            Field<StringGraphType>("home",
                "User home document id",
                resolve: context =>
                {
                    // ExtractUserInfo returns null when the user has no UserInfo entry, and the ?.
                    // then makes the field value null.
                    var userInfo = ExtractUserInfo(context.Source);
                    return userInfo?.Value.UserHomeDocumentId;
                });
            Field<BooleanGraphType>("showWelcomeOnStartup",
                "Show welcome wizard on startup",
                resolve: context =>
                {
                    var userInfo = ExtractUserInfo(context.Source);
                    return userInfo?.Value.ShowWelcomeOnStartup;
                });
            Field<StringGraphType>("theme",
                "User theme",
                resolve: context =>
                {
                    // No custom theme list is passed here; GetTheme never reads that list when
                    // matchCyravexVersion is false.
                    var current = context.GetQueryContext();
                    var configuration = current.Services.GetRequiredService<IConfiguration>();
                    var userInfo = ExtractUserInfo(context.Source);
                    // themeNullable true and matchCyravexVersion false: with personal themes allowed,
                    // the stored user theme is returned as is, even when empty.
                    return GetTheme(userInfo, configuration, true, null, false);
                });

            Field<StringGraphType>("language",
                "User language",
                resolve: (context) =>
                {
                    var current = context.GetQueryContext();
                    // Claims are null when the context is not a QueryContext or has no user; the
                    // factory receives them as they are.
                    IEnumerable<Claim> claims = (current as QueryContext)?.User?.Claims;
                    
                    var factory = current.Services.GetRequiredService<ILanguageSettingsFactory>();
                    var languageService = factory.Create(claims);

                    // The resolver returns a plain value, so it waits on the asynchronous language
                    // lookup through Result, passing an empty string.
                    var languageCode = languageService.GetCurrrentLanguageAsync("").Result;

                    return languageCode;
                });

            // Unlike id and name, this reads the claims of the request's user, not the source
            // user, so it reports the caller's tenant whichever user is being resolved; it is null
            // when the claim is absent.
            Field<StringGraphType>("tenantId", "Id of tenant of current user.",
                resolve: context =>
                {
                    var current = context.GetQueryContext();
                    var tenantIdClaim = current.User.Claims.FirstOrDefault(c => c.Type == _tenantIdClaim);
                    return tenantIdClaim?.Value;
                });

            Field<StringGraphType>("tenantName", "Name of tenant of current user.",
                resolve: context =>
                {
                    var current = context.GetQueryContext();
                    var tenantNameClaim = current.User.Claims.FirstOrDefault(c => c.Type == _tenantNameClaim);
                    return tenantNameClaim?.Value;
                });

            Field<StringGraphType>("securityProvider", "Security provider of current user.",
                resolve: context =>
                {
                    var current = context.GetQueryContext();
                    var securityProviderClaim = current.User.Claims.FirstOrDefault(c => c.Type == _securityProviderClaim);
                    return securityProviderClaim?.Value;
                });

            Field<StringGraphType>("themeName",
                "Theme name",
                resolve: (context) =>
                {
                    var queryContext = context.GetQueryContext() as QueryContext;
                    var session = queryContext.GetStorageSession();
                    var configuration = queryContext.Services.GetRequiredService<IConfiguration>();
                    var userInfo = ExtractUserInfo(context.Source);
                    // With themeNullable false, an empty personal theme never comes back: the
                    // configured theme or "0" is used instead, so theme is never null here.
                    var theme = GetTheme(userInfo, configuration, false, null, false);
                    // Custom themes are stored as "custom:Name"; Replace removes every occurrence
                    // of the prefix, so "custom:Ocean" gives "Ocean".
                    if (theme.StartsWith("custom:"))
                    {
                        return theme.Replace("custom:", "");
                    }
                    // Otherwise a value that TryParseEnumIgnoreCase maps to a PortalTheme returns
                    // that built-in theme's Name; any other value yields an empty string.
                    if (DefaultCustomThemeService.TryParseEnumIgnoreCase(theme, out PortalTheme themeRet))
                    {
                        return DefaultCustomThemeService.BuiltInThemes[themeRet].Name;
                    }
                    return "";
                });

            // Read from the request user's "full_name" claim, not from the source user; null when
            // that claim is absent.
            Field<StringGraphType>("fullName", "User Full Name",
                resolve: context =>
                {
                    var current = context.GetQueryContext();
                    var fullName = current.User.Claims.FirstOrDefault(c => c.Type == _fullNameClaim);
                    return fullName?.Value;
                });


        }

        /// <summary>
        /// TryGetValue leaves value null when the key is absent, and the as cast gives null for any
        /// other type, so callers must handle a null result; user and its ExtendedInfo must not be
        /// null.
        /// </summary>
        public GrapeCity.Enterprise.Storage.Facade.Envelope<UserInfo> ExtractUserInfo(GrapeCity.Enterprise.Storage.Facade.IUser user)
        {
            user.ExtendedInfo.TryGetValue("UserInfo", out var value);
            return value as GrapeCity.Enterprise.Storage.Facade.Envelope<UserInfo>;
        }

        /// <summary>
        /// Task.Yield makes the method return to its caller before the lookup; the UserInfo is then
        /// read from the session cache or fetched, keyed by the current user's Key under "UserKey",
        /// so the session must have a current user.
        /// </summary>
        public static async Task<GrapeCity.Enterprise.Storage.Facade.Envelope<UserInfo>> GetUserInfoAsync(GrapeCity.Enterprise.Storage.Facade.IStorageSession session)
        {
           await Task.Yield();
           var user = session.CurrentUser;
           return session.ReadCacheOrFetch<UserInfo>("UserKey", user.Key);
        }

        private static readonly List<string> BuiltinLanguages = new List<string> { "en", "en-us", "en-gb", "zh", "zh-cn", "zh-tw", "pl",  "pl-pl" };

        public static string GetTheme(GrapeCity.Enterprise.Storage.Facade.Envelope<UserInfo> userInfo, IConfiguration configuration, bool themeNullable, 
            List<Services.CustomThemeDTO> customThemeCaches, bool matchCyravexVersion = true)
        {
            // Settings may arrive wrapped in double quotes, so Trim('"') strips them first; for
            // example, a stored value of true with its quotes still on becomes plain true.
            var allowEditPersonalTheme = configuration["portal:portal:AllowEditPersonalTheme"]?.Trim('"');
            var allowEditPersonalInformation = configuration["portal:portal:AllowEditPersonalInformation"]?.Trim('"');

            // Both settings must be "true" (any case) for the personal theme to apply; a missing
            // key counts as not "true".
            if (allowEditPersonalTheme?.ToLower() == "true" && allowEditPersonalInformation?.ToLower() == "true")
            {
                // With themeNullable false, an empty or missing personal theme goes to the
                // fallback; with it true, the branch is taken even for null, and
                // matchCyravexVersion decides the result.
                if (themeNullable || !string.IsNullOrEmpty(userInfo?.Value?.UserTheme))
                {
                    var userTheme = userInfo?.Value?.UserTheme;
                    // With version matching, an empty theme falls back, a non-custom theme is
                    // returned as is, and a custom theme is kept only if the cache lists it and
                    // its plugin version is not expired.
                    if(matchCyravexVersion) {
                        if (string.IsNullOrEmpty(userTheme))
                        {
                            return GetOrgOrSystemTheme(configuration);
                        }
                        else if (!userTheme.StartsWith("custom:"))
                        {
                            return userTheme;
                        }
                        else
                        {
                            // Substring(7) drops the seven-character "custom:" prefix, so
                            // "custom:Ocean" is matched against DisplayName "Ocean";
                            // customThemeCaches must not be null on this path.
                            var matchTheme = customThemeCaches.FirstOrDefault(c => c.DisplayName == userTheme.Substring(7));
                            if (matchTheme != null && !Helpers.ThemeHepler.IsExpiredCustomTheme(matchTheme.PluginVersion))
                            {
                                return userTheme;
                            }
                            else
                            {
                                return GetOrgOrSystemTheme(configuration);
                            }
                        }
                    } else {
                         // Without matching, the stored value is returned untouched, which can be
                         // null or empty when themeNullable is true.
                         return userTheme;
                    }
                }
            }

            return GetOrgOrSystemTheme(configuration);
        }

        /// <summary>
        /// Uses the configured organization-wide theme with its quotes trimmed; when that is
        /// missing or empty, it falls back to the literal "0".
        /// </summary>
        static string GetOrgOrSystemTheme(IConfiguration configuration) {
            var configurationTheme = configuration["portal:portal:Theme"]?.Trim('"');

            if (!string.IsNullOrEmpty(configurationTheme))
            {
                return configurationTheme;
            }

            return "0";
        }
    }
}
