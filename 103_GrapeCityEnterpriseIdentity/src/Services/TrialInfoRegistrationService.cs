/*
 * Posts trial information to a remote registration endpoint. It records this in TenantSettings as
 * a row with null tenant, plugin key "Registration" and group "TrialInformation". RegisterAsync
 * returns true at once if that row exists. Otherwise it posts a JSON body, adds the marker row if
 * it is still absent, and reports success only when the response body matches "success" with its
 * quotes. Any exception is logged as a warning and yields false.
 */
using GrapeCity.Enterprise.Identity.Database;
using GrapeCity.Enterprise.Identity.Database.Models;
using GrapeCity.Enterprise.Identity.Models;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace GrapeCity.Enterprise.Identity.Services
{
    public class TrialInfoRegistrationService : ITrialInfoRegistrationService
    {
        private const string TrialInfoRegistrationURL = "https://licensing.example/RegisterTrialInfo";

        private const string PluginKey = "Registration";

        private const string GroupKey = "TrialInformation";

        private readonly ISDbContext _dbContext;

        private readonly Microsoft.Extensions.Logging.ILogger<TrialInfoRegistrationService> _logger;

        public TrialInfoRegistrationService(ISDbContext dbContext, Microsoft.Extensions.Logging.ILogger<TrialInfoRegistrationService> logger)
        {
            _dbContext = dbContext;
            _logger = logger;
        }

        public async Task<bool> RegisterAsync(TrialInfoModel trialInfo)
        {
            try
            {
                var registered = await RegisteredAsync();

                if (registered)
                    return true;

                using var httpClient = new HttpClient();
                using var reqMsg = new HttpRequestMessage(HttpMethod.Post, new Uri(TrialInfoRegistrationURL));

                // Produces a body of the form {"TrialInfo": "..."}, built from the model's
                // ToString.
                var data = new { TrialInfo = trialInfo.ToString() };
                var buffer = System.Text.Encoding.UTF8.GetBytes(Newtonsoft.Json.JsonConvert.SerializeObject(data));

                reqMsg.Content = new ByteArrayContent(buffer);
                reqMsg.Content.Headers.ContentType = new MediaTypeHeaderValue("application/json");

                using var resp = await httpClient.SendAsync(reqMsg);

                // The marker is written whenever a response arrived, whatever it says, so later
                // calls return true without posting. The recheck skips the insert if the row
                // appeared meanwhile.
                var registeredAgain = await RegisteredAsync();

                if (!registeredAgain)
                {
                    await _dbContext.TenantSettings.AddAsync(new TenantSettingModel(null, PluginKey, GroupKey, "registered"));

                    await _dbContext.SaveChangesAsync();

                }

                // The comparison is against a quoted JSON string, case-insensitive. A body of
                // "Success" with quotes matches; a body of success without quotes does not.
                return string.Equals("\"success\"", await resp.Content?.ReadAsStringAsync(), StringComparison.OrdinalIgnoreCase);

            }
            catch (Exception ex)
            {
                _logger?.LogWarning(ex, "Register trial information failed.");
                return false;
            }
        }

        public async Task<bool> RegisteredAsync()
        {
            // Only the null tenant and the two keys are matched; the stored value is not checked.
            var registered = await _dbContext.TenantSettings.AnyAsync(s => s.TenantId == null
                && s.PluginKey == PluginKey && s.SettingsGroupKey == GroupKey);

            return registered;
        }
    }
}
