using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using System.Threading.Tasks;
using Grapecity.Enterprise.Server.Storage;
using GrapeCity.Enterprise.Storage.Extension;
using GrapeCity.Enterprise.Storage.Facade;
using Microsoft.Extensions.DependencyInjection;

namespace Grapecity.Enterprise.Server.Services
{
    /// <summary>
    /// The language a user's requests and tasks run in (request culture provider and worker task
    /// listener in AppExtensions, the "language" field of UserType). Order: the requested code
    /// (User-Language header or "lng" query), the user's own language (UserInfo.UserLanguage,
    /// when personal information may be edited), the portal's default language
    /// (portal:portal:defaultLanguageResource, per organisation through IConfigurationService).
    /// A code counts only if it is a supported language; the result is in the supported
    /// language's standard form, or empty when nothing applies (the culture default then applies).
    /// Written for the build from the callers.
    /// </summary>
    public class LanguageSettingsFactory : ILanguageSettingsFactory
    {
        private readonly IServiceProvider _serviceProvider;

        public LanguageSettingsFactory(IServiceProvider serviceProvider)
        {
            _serviceProvider = serviceProvider;
        }

        public ILanguageSettingsService Create(IEnumerable<Claim> claims)
        {
            return new LanguageSettingsService(_serviceProvider, claims?.ToList() ?? new List<Claim>());
        }

        private sealed class LanguageSettingsService : ILanguageSettingsService
        {
            private readonly IServiceProvider _serviceProvider;
            private readonly List<Claim> _claims;

            public LanguageSettingsService(IServiceProvider serviceProvider, List<Claim> claims)
            {
                _serviceProvider = serviceProvider;
                _claims = claims;
            }

            public Task<string> GetCurrrentLanguageAsync(string lngQuery = "")
            {
                var languages = _serviceProvider.GetRequiredService<ISupportLanguageService>();
                var configuration = _serviceProvider.GetRequiredService<IConfigurationService>();

                string Supported(string code)
                {
                    code = code?.Trim().Trim('"');
                    if (string.IsNullOrEmpty(code))
                    {
                        return null;
                    }
                    return languages.TryGetValue(code, out var language) && language != null
                        ? languages.FormatLanguageCode(language.LanguageCode ?? code)
                        : null;
                }

                var result = Supported(lngQuery);
                if (result == null)
                {
                    result = Supported(UserLanguage(configuration));
                }
                if (result == null)
                {
                    var key = configuration.GetTheValidKey("portal:portal:defaultLanguageResource", null, _claims);
                    result = Supported(configuration.GetSection(key).Value);
                }
                return Task.FromResult(result ?? string.Empty);
            }

            private string UserLanguage(IConfigurationService configuration)
            {
                var userKey = _claims.FirstOrDefault(c => c.Type == "userid")?.Value;
                if (string.IsNullOrEmpty(userKey))
                {
                    return null;
                }
                var allowEdit = configuration["portal:portal:AllowEditPersonalInformation"]?.Trim('"');
                if (allowEdit != null && !allowEdit.Equals("true", StringComparison.OrdinalIgnoreCase))
                {
                    return null;
                }
                var sessionFactory = _serviceProvider.GetRequiredService<IStorageSessionFactory>();
                using var session = sessionFactory.OpenSession(Users.LocalAdmin);
                return session.ReadCacheOrFetch<UserInfo>("UserKey", userKey)?.Value?.UserLanguage;
            }
        }
    }
}
