/*
 * Adds an evaluation banner to a report when the caller's claims show a trial license for the
 * reports plugin. The "pluginLicense" claim holds a JSON list of plugin license records, and when
 * the claim is absent the report is left unchanged. The banner text is chosen by the current
 * culture and applied through SetCustomEvaluationBanner.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Claims;
using System.Text.Json;
using Grapecity.Enterprise.Server.Services;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Tools;

namespace Grapecity.Enterprise.ReportingWorker.Controllers
{
    internal static class LicenseChecker
    {
        internal static void CheckLicenseStatus(IReport iReport, IEnumerable<Claim> claims)
        {
            var pluginLicense = claims.FirstOrDefault(s => s.Type == "pluginLicense")?.Value;
            if (pluginLicense != null)
            {
                var licenseInfoList = JsonSerializer.Deserialize<List<PluginLicenseInfo>>(pluginLicense);
                // The outer parentheses group the status test, so a "reports" record qualifies
                // when it is a trial with status Expired, or when its status is Trail whatever
                // IsTrial says.
                var hasTrailReportPlugin
                    = licenseInfoList.Any(l => l.PluginKey == "reports" && (l.IsTrial && l.LicenseStatus == PureLicenseStatus.Expired || l.LicenseStatus == PureLicenseStatus.Trail));

                if (hasTrailReportPlugin)
                {
                    string text;
                    // The culture name is lowercased so that "zh-TW" and "zh-CN" match. Every
                    // other culture, including neutral "zh", gets the default text.
                    var culture = CultureInfo.CurrentCulture.Name.ToLower();
                    switch (culture)
                    {
                        case "zh-tw":
                            text = "此報表使用 Wyn商業智能軟件試用版開發，請致電400-555-0100獲取正式產品授權！";
                            break;
                        case "zh-cn":
                            text = "此报表使用 Wyn商业智能软件试用版开发，请致电400-555-0100获取正式产品授权！";
                            break;
                        default:
                            text = "Powered by Cyravex Enterprise evaluation edition.\nNot Licensed for production use.";
                            break;
                    }

                    // The banner is centered and drawn in a fixed RGB color with 12-point "Open
                    // Sans", whatever the culture.
                    var evaluationBannerSettings = new EvaluationBannerSettings
                    {
                        Position = EvalPosition.Center,
                        Text = text,
                        Color = System.Drawing.Color.FromArgb(191, 190, 190),
                        Font = new FontInfo("Open Sans", 12f)
                    };
                    iReport.SetCustomEvaluationBanner(evaluationBannerSettings);
                }
            }
        }
    }
}
