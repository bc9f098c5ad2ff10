/*
 * Serves the identity component's language data from the language package services. One method
 * lists the supported languages as CustomLanguage objects, and the other fetches resource strings
 * for a language. Both only translate between the package service types and the types the identity
 * services expect.
 */
using GrapeCity.Enterprise.Identity.Services;
using Grapecity.Enterprise.Server.Services.LanguagePackageService.Interfaces;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Grapecity.Enterprise.Server.Services.CustomLanguageService
{
    public class IdentityCustomLanguageService : IIdentityCustomLanguageService
    {
        private readonly ISupportLanguageService _supportLanguageService;
        private readonly LanguagePackageService.ICustomLanguagePackageService _customLanguagePackageService;
        private readonly LanguagePackageService.Interfaces.ICustomLanguagePackageContentService _customLanguagePackageContentService;
        private readonly Microsoft.Extensions.Logging.ILogger<IdentityCustomLanguageService> _logger;
        /// <summary>
        /// Fixed package namespace used by every resource lookup, whatever nameSpace the caller
        /// passes.
        /// </summary>
        private readonly string _identityServerLngResourceNameSpace = "identity-app";

        public IdentityCustomLanguageService(ISupportLanguageService supportLanguageService,
            LanguagePackageService.Interfaces.ICustomLanguagePackageContentService customLanguagePackageContentService,
            LanguagePackageService.ICustomLanguagePackageService customLanguagePackageService,
            Microsoft.Extensions.Logging.ILogger<IdentityCustomLanguageService> logger)
        {
            _supportLanguageService = supportLanguageService;
            _customLanguagePackageService = customLanguagePackageService;
            _customLanguagePackageContentService = customLanguagePackageContentService;
            _logger = logger;
        }

        public List<CustomLanguage> GetSupportedLanguages()
        {
            return _supportLanguageService.GetAll().Select(l => new CustomLanguage()
            {
                LanguageCode = l.LanguageCode,
                DisplayName = l.DisplayName,
                IsBuiltin = l.IsBuiltin
            }).ToList();
        }

        /// <summary>
        /// Loads all locale data stored for languageCode under identity-app, then returns the
        /// LocaleData of the first entry whose NameSpace equals nameSpace by case-sensitive ordinal
        /// comparison. For example, a request for nameSpace "login" skips an entry named "Login". A
        /// null list or no match returns null.
        /// </summary>
        public async Task<List<string>> GetLanguageResourcesAsync(string languageCode, string nameSpace)
        {
            var localeDataList =
                await _customLanguagePackageContentService.GetLocaleDataByLanguageCodeAsync(languageCode,
                    _identityServerLngResourceNameSpace);

            return localeDataList?.FirstOrDefault(l => string.Equals(l.NameSpace, nameSpace))?.LocaleData;
        }
    }
}
