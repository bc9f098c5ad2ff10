/*
 * Answers which language codes the server supports: five built-in languages defined in code, plus
 * custom language packages read from storage when the license grants the custom language package
 * feature. Custom entries are loaded once into a store. That store is either a Redis dictionary
 * shared by all servers or a per-process case-insensitive dictionary, chosen by the
 * EnableMultipleServers setting. Reads that need custom entries first call RefreshCacheIfNeed,
 * which fills the store and then sets an is-cached marker. Lookups lowercase the code, map short
 * codes through a fallback table, check support with CultureInfo, and return a built-in entry
 * before consulting the store. Clear drops the store and marker so the next read reloads from
 * storage.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.Enterprise.Storage.Facade;
using Grapecity.Enterprise.Server.Storage;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Microsoft.AspNetCore.Http;
using Belrovan.Server.License;
using NewLife.Caching;

namespace Grapecity.Enterprise.Server.Services
{
    class SupportLanguageService : ISupportLanguageService
    {
        /// <summary>
        /// Per-process store of custom languages keyed by lowercased code; it is created only in
        /// single-server mode and left null otherwise, so every access branches on _multipleServers
        /// first.
        /// </summary>
        private ConcurrentDictionary<string, SupportLanguageDTO> _supportLanguageCache;
        /// <summary>
        /// Redis client used only in multiple-server mode; it is null in single-server mode.
        /// </summary>
        private FullRedis _redis;
        /// <summary>
        /// Redis key of the dictionary that holds custom languages shared across servers.
        /// </summary>
        private const string StoreKey = "Server:SupportLanguage:Store";
        /// <summary>
        /// Redis key of the flag telling every server that storage has already been loaded into
        /// StoreKey.
        /// </summary>
        private const string IsCachedKey = "Server:SupportLanguage:IsCached";
        private readonly IStorageSessionFactory _storageSessionFactory;
        private readonly ILogger<SupportLanguageService> _logger;
        private readonly bool _multipleServers;
        private readonly IHttpContextAccessor _httpContextAccessor;

        /// <summary>
        /// cached mean all database resource has been loaded to cache
        /// </summary>
        private bool _isCached;

        public SupportLanguageService(IStorageSessionFactory storageSessionFactory, ILogger<SupportLanguageService> logger, IConfiguration configuration, IHttpContextAccessor httpContextAccessor)
        {
            // Multiple-server mode is on only when the setting parses as boolean true; a missing
            // or malformed value gives single-server mode rather than an error.
            var multipleServersResult = bool.TryParse(configuration[ConfigurationKeys.EnableMultipleServers], out bool mutipleServers);
            _multipleServers = multipleServersResult && mutipleServers;
            if (_multipleServers)
            {
                var strs = configuration[ConfigurationKeys.DistributedMemoryCache_ConfigString];
                if (string.IsNullOrEmpty(strs))
                {
                    // In multiple-server mode a Redis connection string is required, so
                    // construction fails at once without it.
                    throw new Exception("Invalid redis config string configuration.");
                }
                // Expire is the client's default expiry applied to values it writes, such as the
                // IsCachedKey flag.
                _redis = new FullRedis { Expire = 600 };
                _redis.Init(strs);
            }
            else
            {
                // The case-insensitive comparer matches regardless of casing, although keys are
                // also lowercased on insert and lookup.
                _supportLanguageCache = new ConcurrentDictionary<string, SupportLanguageDTO>(StringComparer.OrdinalIgnoreCase);
            }
            _storageSessionFactory = storageSessionFactory;
            _httpContextAccessor = httpContextAccessor;
            _isCached = false;
            _logger = logger;
        }

        /// <summary>
        /// Maps short codes to the full code of a built-in language; GetFallbackLngCode applies it
        /// before any lookup, so "en" resolves to the English(US) entry.
        /// </summary>
        private static readonly Dictionary<string, string> FallbackLanguageCodeDict = new Dictionary<string, string>()
        {
            {"en", "en-us"},
            {"zh", "zh-cn"},
            {"tw", "zh-tw"},
            {"pl", "pl-pl"}
        };

        /// <summary>
        /// built-in language, not store in db, not allow to modify or delete
        /// </summary>
        private static readonly List<SupportLanguageDTO> BUITIN_LANGUAGES = new List<SupportLanguageDTO>()
        {
            new SupportLanguageDTO("English(US)", "en-us"),
            new SupportLanguageDTO("Simplified Chinese", "zh-cn"),
            new SupportLanguageDTO("Traditional Chinese", "zh-tw"),
            new SupportLanguageDTO("English(UK)", "en-gb"),
            new SupportLanguageDTO("Polish", "pl-pl")
        };

        /// <summary>
        /// reserved language code 
        /// </summary>
        private static readonly List<string> RESERVED_LANGUAGECODES = new List<string>()
        { 
            "en-us", "zh-cn", "zh-tw", "en-gb", "pl-pl",
            "en", "zh", "tw", "zh-tw", "pl"
        };

        /// <summary>
        /// reserved language names
        /// </summary>
        private static readonly List<string> RESERVED_LANGUAGENAMES = new List<string>()
        { 
            "English(US)", "英文", "Angielski",
            "Chinese (Simplified)", "中文 (简体)", "中文 (簡體)", "Chiński (Uproszczony)",
            "Chinese (Traditional)", "中文 (繁体)", "中文 (繁體)", "Chiński (Tradycyjny)",
            "English (United Kingdom)", "英文 (英国)", "英文 (英國)",
            "Polish", "波兰语", "波蘭語", "Polski"
        };

        /// <summary>
        /// Drops loaded custom languages and the loaded marker; the next read that calls
        /// RefreshCacheIfNeed reloads them from storage.
        /// </summary>
        public void Clear() => ClearStore();

        /// <summary>
        /// Returns DbHasBeenCached as it stands, which becomes true once RefreshCache has finished
        /// filling the store.
        /// </summary>
        public bool IsEmpty => DbHasBeenCached();

        #region Public Property

        /// <summary>
        /// 获取所有内置的支持语言
        /// </summary>
        public IEnumerable<SupportLanguageDTO> BuildtinLanguages => BUITIN_LANGUAGES;

        /// <summary>
        /// 获取保留的语言名
        /// </summary>
        public IEnumerable<string> ReservedLanguageNames => RESERVED_LANGUAGENAMES;

        /// <summary>
        /// 获取保留的语言代码
        /// </summary>
        public IEnumerable<string> ReservedLanguageCodes => RESERVED_LANGUAGECODES;

        #endregion

        #region Public Methods

        /// <summary>
        /// Built-ins always come first, followed by custom languages in the store's enumeration
        /// order.
        /// </summary>
        public IEnumerable<SupportLanguageDTO> GetAll()
        {
            // Without the licensed feature only built-ins are returned and storage is not touched,
            // so no load happens.
            if (!HasCustomLanguagePackageFeature())
            {
                return BUITIN_LANGUAGES;
            }

            RefreshCacheIfNeed();

            if (_multipleServers)
            {
                // Reads the shared Redis dictionary, so languages loaded by any server are visible
                // here.
                var all = _redis.GetDictionary<SupportLanguageDTO>(StoreKey);
                return BUITIN_LANGUAGES.Concat(all.Values);
            }

            return BUITIN_LANGUAGES.Concat(_supportLanguageCache.Values);
        }

        /// <summary>
        /// Loads custom languages if needed, then resolves the code through TryGetStoreValue;
        /// result is null when false is returned.
        /// </summary>
        public bool TryGetValue(string lngCode, out SupportLanguageDTO result)
        {
            RefreshCacheIfNeed();

            return TryGetStoreValue(lngCode, out result);
        }

        /// <summary>
        /// 判断语言编码是否受支持
        /// </summary>
        public bool IsLanguageCodeSupported(string languageCode)
        {
            if (string.IsNullOrEmpty(languageCode))
            {
                return false;
            }

            // Reserved codes match case-insensitively, and the matched list entry, not the
            // caller's casing, is passed on.
            var lngCode = RESERVED_LANGUAGECODES.FirstOrDefault(l => string.Equals(l, languageCode, StringComparison.OrdinalIgnoreCase));
            if (lngCode != null)
            {
                try
                {
                    // A reserved code counts as supported only if the runtime can construct a
                    // CultureInfo for it; a construction exception yields false.
                    var culture = new System.Globalization.CultureInfo(lngCode);
                    return true;
                }
                catch
                {
                    return false;
                }
            }

            //refresh cache
            var languages = GetAll();
            // GetAll may trigger the storage load. When the license lacks the feature it returns
            // only built-ins, so custom codes are then unsupported.
            var language = languages.FirstOrDefault(l => string.Equals(l.LanguageCode, languageCode, StringComparison.OrdinalIgnoreCase));
            if (language != null)
            {
                try
                {
                    // Custom codes face the same CultureInfo check, so a stored package whose code
                    // the runtime rejects is reported as unsupported.
                    var culture = new System.Globalization.CultureInfo(language.LanguageCode);
                    return true;
                }
                catch
                {
                    return false;
                }
            }
            return false;
        }

        /// <summary>
        /// 格式化语言代码
        /// </summary>
        public string FormatLanguageCode(string lngCode)
        {
            // Lowercases first so formatting starts from a known case, and a null code throws
            // here. For example "ZH-HANS-CN" becomes "zh-hans-cn" and then "zh-Hans-CN".
            lngCode = lngCode.ToLowerInvariant();
            return FormatLanguageCodeAccordingI18next(lngCode);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// In Redis mode both keys are removed so every server sees the cleared state; in memory
        /// mode the flag is reset and the dictionary emptied.
        /// </summary>
        private void ClearStore()
        {
            if (_multipleServers)
            {
                _redis.Remove(IsCachedKey);
                _redis.Remove(StoreKey);
            }
            else
            {
                _isCached = false;
                _supportLanguageCache.Clear();
            }
        }

        /// <summary>
        /// Marks the store as loaded; RefreshCache calls it only after adding every row.
        /// </summary>
        private void SetIsCached()
        {
            if (_multipleServers)
            { 
                _redis.Set(IsCachedKey, true);
            }
            else
            {
                _isCached = true;
            }
        }

        /// <summary>
        /// 刷新缓存
        /// </summary>
        private void RefreshCache()
        {
            // Packages are read in a session opened as the local administrator.
            using (var session = _storageSessionFactory.OpenSession(Users.LocalAdmin))
            {
                // Projects each stored package to a DTO flagged as not built-in.
                var supportLanguages = session.Query<CustomLanguagePackage>().Select(p => new SupportLanguageDTO(p.Value.Name, p.Value.LanguageCode)
                { 
                    DisplayName = p.Value.DisplayName, 
                    Version = p.Value.Version,
                    IsBuiltin = false
                });

                foreach (var supportLanguage in supportLanguages)
                {
                    AddStore(supportLanguage.LanguageCode, supportLanguage);
                }
            }
            // The flag is set only after every row is added, so an exception during the load
            // leaves it unset and the next read retries.
            SetIsCached();
        }

        private void AddStore(string lngCode, SupportLanguageDTO value)
        {
            // Keys are lowercased so TryGetStoreValue, which lowercases its input, finds them.
            lngCode = lngCode.ToLowerInvariant();
            if (_multipleServers)
            {
                _redis.GetDictionary<SupportLanguageDTO>(StoreKey).Add(lngCode, value);
            }
            else
            {
                // TryAdd keeps the first entry for a code and ignores later duplicates, including
                // those from a second refresh running at the same time.
                _supportLanguageCache.TryAdd(lngCode, value);
            }
            
        }

        private bool DbHasBeenCached()
        {
            if (_multipleServers)
            {
                // A missing key reads as false, which is how ClearStore forces a reload.
                return _redis.Get<bool>(IsCachedKey);
            }
            else
            { 
                return _isCached;
            }

        }

        /// <summary>
        /// Resolves a code in a fixed order: lowercase, map short codes via GetFallbackLngCode,
        /// require IsLanguageCodeSupported, then check built-ins, then the store if licensed. For
        /// example "TW" becomes "tw", maps to "zh-tw", is a reserved code and returns the
        /// Traditional Chinese built-in.
        /// </summary>
        private bool TryGetStoreValue(string lngCode, out SupportLanguageDTO value)
        {
            value = null;
            lngCode = lngCode.ToLowerInvariant();
            lngCode = GetFallbackLngCode(lngCode);
            // The support check runs on the mapped code and may itself call GetAll and trigger a
            // storage load.
            if (!IsLanguageCodeSupported(lngCode))
            {
                return false;
            }

            var index = BUITIN_LANGUAGES.FindIndex(bl => string.Equals(bl.LanguageCode, lngCode, StringComparison.OrdinalIgnoreCase));
            if (index != -1)
            {
                value = BUITIN_LANGUAGES[index];
                return true;
            }

            // Custom entries are returned only when the license allows them, even if the store
            // already holds them.
            if (!HasCustomLanguagePackageFeature())
            {
                return false;
            }

            if (_multipleServers)
            {
                return _redis.GetDictionary<SupportLanguageDTO>(StoreKey).TryGetValue(lngCode, out value);
            }
            return _supportLanguageCache.TryGetValue(lngCode, out value);
        }

        /// <summary>
        /// 判断当前许可是否包含自定义语言包功能
        /// </summary>
        private bool HasCustomLanguagePackageFeature()
        {
            // Outside a request there is no HttpContext, and the method then treats the feature as
            // present.
            var httpContext = _httpContextAccessor.HttpContext;
            if (httpContext != null)
            {
                // Extended features come from the license for the current request; if the
                // CustomLanguagepackage flag is absent the method returns false.
                var extfeatures = LicenseHelper.GetExtendedFeatures(httpContext);
                if (!extfeatures.HasFlag(ExtendedFeature.CustomLanguagepackage))
                {
                    return false;
                }
            }

            _logger.LogDebug("Support language Service: httpContext is null, return all support languages by default.");
            return true;
        }

        /// <summary>
        /// 格式化I18n的语言代码
        /// zh-cn=>zh-CN,
        /// zh-hans-cn=>zh-Hans-CN,
        /// </summary>
        private string FormatLanguageCodeAccordingI18next(string code)
        {
            // Script subtags whose four-letter form is written with an initial capital.
            var scripts = new List<string> { "hans", "hant", "latn", "cyrl", "cans", "mong", "arab" };
            var code_arr = code.Split('-');
            // With two subtags the language is lowercase and the second is uppercase unless it is
            // a known script, so "en-us" gives "en-US" and "zh-hant" gives "zh-Hant". Codes with
            // one subtag or more than three are joined back unchanged.
            if (code_arr.Length == 2)
            {
                code_arr[0] = code_arr[0].ToLower();
                code_arr[1] = code_arr[1].ToUpper();
                // If the second subtag is a script
                if (scripts.IndexOf(code_arr[1].ToLower()) > -1)
                {
                    // Capitalize and insert it.
                    code_arr[1] = Capitalize(code_arr[1].ToLower());
                }
            }
            else if (code_arr.Length == 3)
            {

                // The first subtag is always lowercase.
                code_arr[0] = code_arr[0].ToLower();
                // The second subtag is a script if it's length is 4.
                // If it's length is 2 or 3 it's a region (Fo find out why read the RFC).
                if (code_arr[1].Length == 2)
                {
                    code_arr[1] = code_arr[1].ToUpper();
                }
                // The third subtag is always a region, except for "sgn" languages.
                if (code_arr[0] != "sgn" && code_arr[2].Length == 2)
                {
                    // With "zh-hans-cn", "cn" becomes "CN" here and "hans" becomes "Hans" below,
                    // giving "zh-Hans-CN".
                    code_arr[2] = code_arr[2].ToUpper();
                }
                // If the second subtag is a script
                if (scripts.IndexOf(code_arr[1].ToLower()) > -1)
                {
                    // Capitalize and insert it.
                    code_arr[1] = Capitalize(code_arr[1].ToLower());
                }
                // If the third subtag is a script (even though it's illogical).
                if (scripts.IndexOf(code_arr[2].ToLower()) > -1)
                {
                    // Capitalize and insert it.
                    code_arr[2] = Capitalize(code_arr[2].ToLower());
                }
            }
            return string.Join("-", code_arr);
        }

        /// <summary>
        /// Capitalize
        /// </summary>
        /// <returns>Capitalized word.</returns>
        private string Capitalize(string word) => word.Substring(0, 1).ToUpper() + word.Substring(1).ToLower();

        /// <summary>
        /// Shared entry point for reads: loads storage into the store only when DbHasBeenCached
        /// reports false.
        /// </summary>
        private void RefreshCacheIfNeed()
        {
            //刷新支持语言缓存
            if (!DbHasBeenCached())
            {
                this.RefreshCache();
            }
        }

        /// <summary>
        /// 获取FallbackLanguageCode
        /// </summary>
        private string GetFallbackLngCode(string code)
        {
            // Lowercases before the table lookup; codes not in the table are returned as given.
            if (FallbackLanguageCodeDict.TryGetValue(code.ToLowerInvariant(), out string fallbackCode))
            {
                return fallbackCode;
            }

            return code;
        }

        #endregion
    }
}
