using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using GrapeCity.Enterprise.Identity.Models;
using GrapeCity.Enterprise.Identity.Services.License.Utilities;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;

namespace GrapeCity.Enterprise.Identity.Services.License
{
    /// <summary>
    /// What the installed licences grant, or the trial when there is none. Keys are activated by the
    /// licensing service ("License:ServiceUrl"); offline, the request is handed out to be taken there.
    /// Replies of the licensing service cannot be checked here, so offline replies are refused.
    /// </summary>
    public class LicenseInfoService : ILicenseInfoService
    {
        private readonly ILicenseStorageService _storage;
        private readonly IConfiguration _config;
        private readonly IHttpClientFactory _httpClientFactory;
        private readonly ILogger<LicenseInfoService> _logger;

        public LicenseInfoService(ILicenseStorageService storage, IConfiguration config, IHttpClientFactory httpClientFactory, ILogger<LicenseInfoService> logger)
        {
            _storage = storage;
            _config = config;
            _httpClientFactory = httpClientFactory;
            _logger = logger;
        }

        private sealed class InstalledLicense
        {
            public string Key { get; init; }

            public LicenseInfoEx Info { get; init; }

            public DateTime? InstallationDate { get; init; }

            public LicenseItemInfo Items => Info.SerialKey?.LicenseItemInfo ?? new LicenseItemInfo();

            public PureLicenseStatus Status
            {
                get
                {
                    if (!LicenseValidator.IsVersionValid(Info))
                    {
                        return PureLicenseStatus.VersionNotMatch;
                    }

                    if (LicenseValidator.IsDateExpired(Items.ExpireDate))
                    {
                        return PureLicenseStatus.Expired;
                    }

                    return Items.AlertDate.HasValue && LicenseValidator.IsDateExpired(Items.AlertDate)
                        ? PureLicenseStatus.GracePeriod
                        : PureLicenseStatus.Licensed;
                }
            }

            public bool InForce => Status == PureLicenseStatus.Licensed || Status == PureLicenseStatus.GracePeriod;
        }

        /// <summary>
        /// The saved licences of this product; unreadable ones are skipped.
        /// </summary>
        private List<InstalledLicense> LoadLicenses()
        {
            var result = new List<InstalledLicense>();
            foreach (var pack in _storage.LoadSavedLicenseItems() ?? new List<LicenseInfoPack>())
            {
                try
                {
                    var info = LicenseInfoEx.fromJson(Encoding.UTF8.GetBytes(pack.Content));
                    if (info?.SerialKey != null && info.SerialKey.ProductNumber == LicenseValidator.ProductNumber)
                    {
                        result.Add(new InstalledLicense { Key = info.SerialKey.Key, Info = info, InstallationDate = pack.InstallationDate });
                    }
                }
                catch (Exception ex)
                {
                    _logger?.LogWarning(ex, "Read a saved licence failed.");
                }
            }

            return result;
        }

        /// <summary>
        /// The trial as the storage tells it. When the first-run date cannot be written or read (for
        /// example when the install date cannot be signed), the trial counts as expired with nothing
        /// granted, as for any unusable first-run date.
        /// </summary>
        private TrialModel GetTrial()
        {
            try
            {
                return _storage.GetTrialLicenseInfo();
            }
            catch (Exception ex)
            {
                _logger?.LogError(ex, "Read the trial information failed; the trial counts as expired.");
                return new TrialModel
                {
                    IsInTrial = false,
                    ExpireDate = DateTime.Today.AddDays(-31),
                    LicensedPluginInfo = new Dictionary<string, int>()
                };
            }
        }

        /// <summary>
        /// Granted item counts (-1 for no limit) of the licences in force, or of the trial.
        /// </summary>
        public Dictionary<string, int> GetSummarizedLicenseInfo(out LicenseInfoModel infoModel)
        {
            var licenses = LoadLicenses().Where(l => l.InForce).ToList();
            if (licenses.Any())
            {
                infoModel = new LicenseInfoModel
                {
                    LicenseStatus = LicenseStatus.Licensed,
                    ExpireDate = licenses.Min(l => l.Items.ExpireDate),
                    AlertDate = licenses.Min(l => l.Items.AlertDate)
                };
                var summary = new Dictionary<string, int>();
                foreach (var item in licenses.SelectMany(l => l.Items.LicenseItems ?? Array.Empty<LicenseItem>()))
                {
                    var count = item.Option ?? -1;
                    if (summary.TryGetValue(item.Type, out var current))
                    {
                        summary[item.Type] = current < 0 || count < 0 ? -1 : current + count;
                    }
                    else
                    {
                        summary[item.Type] = count;
                    }
                }

                return summary;
            }

            var trial = GetTrial();
            infoModel = new LicenseInfoModel
            {
                LicenseStatus = trial.IsInTrial ? LicenseStatus.InTrial : LicenseStatus.TrialExpired,
                ExpireDate = trial.ExpireDate
            };
            return trial.LicensedPluginInfo ?? new Dictionary<string, int>();
        }

        public DisplayLicenseViewModel GetDisplayedLicenseInfo()
        {
            var summary = GetSummarizedLicenseInfo(out var infoModel);
            return new DisplayLicenseViewModel
            {
                LicenseInfo = LoadLicenses().Select(l => new DisplayLicenseInfo
                {
                    Key = l.Key.SecureDisplayKey(),
                    InternalKey = l.Key,
                    Identity = _storage.GetMachineIdentity(),
                    InstallationDate = l.InstallationDate ?? DateTime.MinValue,
                    LicenseItems = (l.Items.LicenseItems ?? Array.Empty<LicenseItem>()).Select(i => new DisplayLicenseItem { Type = i.Type, Option = i.Option }).ToArray(),
                    VersionExpired = l.Status == PureLicenseStatus.VersionNotMatch,
                    PeriodExpired = l.Status == PureLicenseStatus.Expired,
                    ExpireDate = l.Items.ExpireDate,
                    Version = l.Info.VersionString,
                    IsTrialVersion = l.Items.IsInTrial,
                    KeyTypeUS = Enum.IsDefined(typeof(KeyTypeUS), l.Info.SerialKey.ProductNumber) ? (KeyTypeUS)l.Info.SerialKey.ProductNumber : null
                }).ToArray(),
                SummarisedLicenseItems = summary.Select(s => new DisplayLicenseItem { Type = s.Key, Option = s.Value }).ToArray(),
                USLicenseInfoModel = infoModel
            };
        }

        /// <summary>
        /// The activation request for the licensing service: key, machine and product.
        /// </summary>
        private string BuildActivationRequest(string key)
        {
            var request = new
            {
                Key = key,
                Identity = _storage.GetMachineIdentity(),
                ComputerName = _storage.GetMachineOrClusterName(),
                ProductNumber = LicenseValidator.ProductNumber,
                Version = LicenseValidator.ProductVersion?.ToString()
            };
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(request)));
        }

        public async Task<ActiveResult> ActiveAsync(string key, bool forceOffline)
        {
            if (string.IsNullOrWhiteSpace(key))
            {
                return ActiveResult.FailedResult("InvalidKey", "The licence key is empty.");
            }

            var request = BuildActivationRequest(key.Trim());
            var serviceUrl = _config["License:ServiceUrl"];
            if (forceOffline || string.IsNullOrWhiteSpace(serviceUrl))
            {
                return ActiveResult.NeedNeedOfflineActiveResult(request);
            }

            try
            {
                var client = _httpClientFactory.CreateClient("identity-service");
                var response = await client.PostAsync(serviceUrl.TrimEnd('/') + "/Activate", new StringContent(request));
                var content = await response.Content.ReadAsStringAsync();
                if (!response.IsSuccessStatusCode)
                {
                    return ActiveResult.FailedResult(((int)response.StatusCode).ToString(), content);
                }

                return OfflineActive(content);
            }
            catch (Exception ex)
            {
                _logger?.LogWarning(ex, "The licensing service cannot be reached.");
                return ActiveResult.NeedNeedOfflineActiveResult(request);
            }
        }

        /// <summary>
        /// Installs a reply of the licensing service. Its signature cannot be checked here, so every
        /// reply is refused.
        /// </summary>
        public ActiveResult OfflineActive(string responsedInfo)
        {
            return ActiveResult.FailedResult("InvalidActivationResponse", "The activation response cannot be verified.");
        }

        public Task<ActiveResult> DeactiveAsync(string key, bool forceOffline)
        {
            if (string.IsNullOrWhiteSpace(key) || _storage.LoadSavedLicenseItem(key.Trim()) == null)
            {
                return Task.FromResult(ActiveResult.FailedResult("LicenseNotFound", "The licence is not installed."));
            }

            _storage.DeleteLicenseItem(key.Trim());
            return Task.FromResult(ActiveResult.SucceedResult());
        }

        public int? GetLicenseNodeCount()
        {
            var counts = LoadLicenses().Where(l => l.InForce && l.Items.NodeCount.HasValue).Select(l => l.Items.NodeCount.Value).ToList();
            return counts.Any() ? counts.Sum() : null;
        }

        /// <summary>
        /// One entry per licensed module: its status, trial flag, dates and counts.
        /// </summary>
        public List<PluginLicenseInfo> ExtractPluginLicenseClaim()
        {
            var summary = GetSummarizedLicenseInfo(out var infoModel);
            var licenses = LoadLicenses().Where(l => l.InForce).ToList();
            var isTrial = !licenses.Any();
            var status = infoModel.LicenseStatus switch
            {
                LicenseStatus.Licensed => licenses.Any(l => l.Status == PureLicenseStatus.GracePeriod) ? PureLicenseStatus.GracePeriod : PureLicenseStatus.Licensed,
                LicenseStatus.InTrial => PureLicenseStatus.Licensed,
                LicenseStatus.TrialExpired => PureLicenseStatus.Expired,
                _ => PureLicenseStatus.None
            };

            return Utils._moduleItems.Keys.Where(summary.ContainsKey).Select(module => new PluginLicenseInfo
            {
                PluginKey = module,
                LicenseStatus = status,
                IsTrial = isTrial,
                ExpireDate = infoModel.ExpireDate,
                AlertDate = infoModel.AlertDate,
                DocumentCount = Utils._moduleItems[module].Select(i => summary.TryGetValue(i, out var c) ? c : 0).DefaultIfEmpty(-1).First(),
                ConcurrenceCount = summary.TryGetValue(Utils.ConcurrenceItem(module), out var cc) ? cc : -1
            }).ToList();
        }

        public SimplifiedLicenseInfo GetSimplifiedLicenseInfo(string key)
        {
            var license = LoadLicenses().FirstOrDefault(l => string.Equals(l.Key?.Replace("-", ""), key, StringComparison.OrdinalIgnoreCase));
            if (license == null)
            {
                return null;
            }

            return new SimplifiedLicenseInfo
            {
                Key = license.Key,
                IsTrial = license.Items.IsInTrial,
                LicenseStatus = license.Status,
                ExpireDate = license.Items.ExpireDate
            };
        }

        public int GetExtendedFeatures()
        {
            var licenses = LoadLicenses().Where(l => l.InForce).ToList();
            return licenses.Any()
                ? licenses.Aggregate(0, (features, l) => features | l.Items.ExtendedFeatures)
                : GetTrial().ExtendedFeatures;
        }
    }
}
