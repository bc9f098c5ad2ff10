/*
 * Declares the contracts and constants that identity services share. They cover password-reset
 * token checks, loading security providers by name, and trial registration. Licensing gets the
 * most: custom visual license parsing, import and checks; activation and deactivation; license
 * storage. Supporting enums and Google API constants complete the set. Every member is an
 * interface signature, a constant or an enum value, so behaviour comes from implementing classes.
 */
namespace GrapeCity.Enterprise.Identity.Services
{
    public interface IPasswordResettingSecurityTokenService
    {
        bool CheckToken(string token);
    }

    public interface ISecurityProviderLoadService
    {
        /// <summary>
        /// Callers that omit forceReload pass false.
        /// </summary>
        System.Threading.Tasks.Task LoadProvidersAsync(bool forceReload = false);

        /// <summary>
        /// Settings defaults to null, so a provider can be requested by name alone.
        /// </summary>
        System.Threading.Tasks.Task<GrapeCity.Enterprise.Identity.SecurityProvider.ISecurityProvider> GetProviderAsync(string name, System.Collections.Generic.IEnumerable<GrapeCity.Enterprise.Identity.ExternalIdentityProvider.Configuration.ConfigurationItem> settings = null);
    }

    public interface ITrialInfoRegistrationService
    {
        System.Threading.Tasks.Task<bool> RegisteredAsync();

        System.Threading.Tasks.Task<bool> RegisterAsync(GrapeCity.Enterprise.Identity.Models.TrialInfoModel trialInfo);
    }
}

namespace GrapeCity.Enterprise.Identity.Services.GoogleApis
{
    public static class GoogleApiConsts
    {
        /// <summary>
        /// The Gmail API accepts "me" as a user id meaning the authenticated account.
        /// </summary>
        public const string Me = "me";

        public const string DefaultApplicationName = "GMailSender";

        public const string DefaultUserId = "google_apis_user_account";

        public const string DefaultAuthenCallbackUrl = "google/auth/callback";
    }
}

namespace GrapeCity.Enterprise.Identity.Services.License
{
    /// <summary>
    /// Values are bit flags meant to be combined with bitwise OR. GetExtendedFeatures returns a
    /// plain int, so test it with a mask: 1 &amp; CustomLanguagepackage is nonzero, and 0 means
    /// None.
    /// </summary>
    [System.Flags]
    public enum ExtendedFeature : int
    {
        None = 0,

        CustomLanguagepackage = 1,
    }

    public interface ICustomVisualLicenseCacheStoreService
    {
        /// <summary>
        /// Values of any type share one string key space; TryGet must be called with the type
        /// stored under that key.
        /// </summary>
        void AddOrUpdate<T>(string key, T value);

        /// <summary>
        /// Follows the Try pattern: returns false when the key is absent instead of throwing.
        /// </summary>
        bool TryGet<T>(string key, out T value);

        void Delete(string key);
    }

    public interface ICustomVisualLicenseService
    {
        /// <summary>
        /// Returns an unnamed tuple, so callers read the string as Item1 and the parsed models as
        /// Item2.
        /// </summary>
        System.Threading.Tasks.Task<(string, System.Collections.Generic.List<GrapeCity.Enterprise.Identity.Database.Models.CustomVisualLicenseBizModel>)> AnalysisCVLicenseFileContent(System.IO.Stream fileContent);

        System.Threading.Tasks.Task ImportCustomVisualLicenses(string sessionId, System.Collections.Generic.List<GrapeCity.Enterprise.Identity.Models.CVLicenseImportInfo> importCVLicenseIdList);

        System.Threading.Tasks.Task<System.Collections.Generic.List<GrapeCity.Enterprise.Identity.Database.Models.CustomVisualLicenseBizModel>> GetCVLicenseModelsAsync();

        System.Threading.Tasks.Task<bool> DeleteAsync(string modelId);

        System.Threading.Tasks.Task<GrapeCity.Enterprise.Identity.Database.Models.CVLicenseCheckResult> CheckCVLicenseAsync(string cvId, string cvVersion);
    }

    public interface ILicenseInfoService
    {
        /// <summary>
        /// Returns counts keyed by string and also hands back the full model through the out
        /// parameter.
        /// </summary>
        System.Collections.Generic.Dictionary<string, int> GetSummarizedLicenseInfo(out GrapeCity.Enterprise.Identity.Services.License.LicenseInfoModel infoModel);

        GrapeCity.Enterprise.Identity.Services.License.DisplayLicenseViewModel GetDisplayedLicenseInfo();

        System.Threading.Tasks.Task<GrapeCity.Enterprise.Identity.Services.License.ActiveResult> ActiveAsync(string key, bool forceOffline);

        GrapeCity.Enterprise.Identity.Services.License.ActiveResult OfflineActive(string responsedInfo);

        System.Threading.Tasks.Task<GrapeCity.Enterprise.Identity.Services.License.ActiveResult> DeactiveAsync(string key, bool forceOffline);

        /// <summary>
        /// Nullable, so callers must handle the case where no count is available.
        /// </summary>
        System.Nullable<int> GetLicenseNodeCount();

        System.Collections.Generic.List<GrapeCity.Enterprise.Identity.Models.PluginLicenseInfo> ExtractPluginLicenseClaim();

        GrapeCity.Enterprise.Identity.Services.License.SimplifiedLicenseInfo GetSimplifiedLicenseInfo(string key);

        int GetExtendedFeatures();
    }

    public interface ILicenseStorageService
    {
        string GetMachineIdentity();

        GrapeCity.Enterprise.Identity.Services.License.TrialModel GetTrialLicenseInfo();

        GrapeCity.Enterprise.Identity.Services.License.LicenseInfoPack LoadSavedLicenseItem(string key);

        System.Collections.Generic.List<GrapeCity.Enterprise.Identity.Services.License.LicenseInfoPack> LoadSavedLicenseItems();

        void SaveLicenseItem(string key, string content);

        void DeleteLicenseItem(string key);

        bool TryUpdateCredential(string credential);

        string GetMachineOrClusterName();
    }

    /// <summary>
    /// Internal, so only code in the same assembly can use these usage kinds.
    /// </summary>
    internal enum LicenseItemUsage : int
    {
        FeatureRestriction = 0,

        Display = 1,
    }
}
