using System.Collections.Generic;
using System.Threading.Tasks;
using GrapeCity.Enterprise.Identity.Services;

namespace Belrovan.Portal
{
    /// <summary>
    /// Custom languages for the identity service hosted by the portal. Custom language packages are
    /// uploaded to and kept by the server; the portal keeps none, so its sign-in pages show their own
    /// texts in every language.
    /// </summary>
    public class IdentityCustomLanguageService : IIdentityCustomLanguageService
    {
        public List<CustomLanguage> GetSupportedLanguages() => new List<CustomLanguage>();

        public Task<List<string>> GetLanguageResourcesAsync(string languageCode, string nameSpace) => Task.FromResult<List<string>>(null);
    }
}
