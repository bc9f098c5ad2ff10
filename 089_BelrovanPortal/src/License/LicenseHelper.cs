using Belrovan.Portal.Helpers;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using Serilog;
using System;
using System.Linq;

namespace Belrovan.Portal.License
{
    /// <summary>
	/// LicenseHelper
	/// </summary>
	public static class LicenseHelper
    {
        /// <summary>
        /// Get the licensed status.
        /// </summary>
        /// <param name="httpContext">Http context.</param>
        /// <returns>License status.</returns>
        public static NotificationModel GetLicenseStatus(this HttpContext httpContext)
        {
            Log.Logger.Information("GetLicenseStatus entered.");

            var licenseInfo = UserInfoHelper.GetLicenseInfo(httpContext);
            if (string.IsNullOrEmpty(licenseInfo))
            {
                Log.Logger.Error("Could not get user license info.");

                var userId = UserInfoHelper.GetUserId(httpContext);
                var userName = UserInfoHelper.GetUserName(httpContext);
                Log.Logger.Error("User Id:" + userId + ", UserName:" + userName);
                var reqHeaders = JsonConvert.SerializeObject(httpContext.Request.Headers
                  .Where(s => !string.Equals(s.Key, "Authorization", StringComparison.OrdinalIgnoreCase)
                      && !string.Equals(s.Key, "Cookie", StringComparison.OrdinalIgnoreCase))
                  .ToDictionary(
                  s => s.Key,
                  s => s.Value));
                Log.Logger.Error("Request headers: " + reqHeaders);

                return new NotificationModel();
            }

            Log.Logger.Information("Got license info str:" + licenseInfo + ".");

            System.Collections.Generic.Dictionary<string, int> licenseInfoDic = null;
            try
            {
                licenseInfoDic = JsonConvert.DeserializeObject<System.Collections.Generic.Dictionary<string, int>>(licenseInfo);
            }
            catch (Exception ex)
            {
                Log.Logger.Error(ex, "Deserialize license info failed.");
                return new NotificationModel();
            }

            licenseInfoDic.TryGetValue("licenseStatus", out var licenseStatus);

            var alertDateStr = licenseInfoDic.FirstOrDefault(s => s.Key.StartsWith("alertDate")).Key;
            var expireDateStr = licenseInfoDic.FirstOrDefault(s => s.Key.StartsWith("expireDate")).Key;

            var licensedPlugins = LicensedPlugins.None;
            if (licenseInfoDic.Any(s => string.Equals(s.Key, "Dashboard", StringComparison.InvariantCultureIgnoreCase)))
                licensedPlugins |= LicensedPlugins.Dashboard;
            if (licenseInfoDic.Any(s => string.Equals(s.Key, "Report", StringComparison.InvariantCultureIgnoreCase)))
                licensedPlugins |= LicensedPlugins.Report;

            return new NotificationModel()
            {
                LicenseStatus = licenseStatus,
                AlertDate = GetDateTimeFromStr(alertDateStr, "alertDate"),
                ExpireDate = GetDateTimeFromStr(expireDateStr, "expireDate"),
                LicensedPlugins = licensedPlugins
            };
        }

        private static DateTime? GetDateTimeFromStr(string dateStr, string prefix)
        {
            if (string.IsNullOrEmpty(dateStr))
            {
                return null;
            }

            if (dateStr.StartsWith(prefix))
            {
                var dateTimeIsoStr = dateStr.Substring(prefix.Length);
                if (DateTime.TryParseExact(dateTimeIsoStr, "o", null, System.Globalization.DateTimeStyles.None, out var date))
                {
                    return date;
                }
            }

            return null;
        }
    }
}
