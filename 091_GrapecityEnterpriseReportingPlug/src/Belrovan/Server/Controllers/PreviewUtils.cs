using System.Linq;
using Grapecity.Enterprise.Reporting.Plugin;
using Grapecity.Enterprise.Server.Services;
using Grapecity.Enterprise.Server.Storage;
using Microsoft.Extensions.Configuration;

namespace Belrovan.Server.Controllers
{
    public static class PreviewUtils
    {
        private static readonly string PluginVersion = typeof(ReportingPlugin).Assembly.GetName().Version?.ToString();

        public static void InitPluginViewBag(dynamic ViewBag, IConfiguration settings, ISupportLanguageService supportLanguageService, string token, string documentId = "", bool isTemplate = false)
        {
            ViewBag.Token = token;
            ViewBag.DocumentId = documentId;
            ViewBag.IsTemplate = isTemplate;
            ViewBag.PluginKey = ReportingPlugin.REPORTING_PLUGIN_KEY;
            ViewBag.PluginVersion = PluginVersion;
            ViewBag.Languages = supportLanguageService.GetAll().ToArray();
        }

        public static void InitViewerViewBag(dynamic ViewBag, IConfiguration settings, ICustomThemeService themeService)
        {
            ViewBag.Theme = themeService.GetThemeSettings().Name;
            ViewBag.ViewerStylesUrl = GetStyleUrl(themeService, "viewer-app");
            ViewBag.HideBlankPageReport = settings["reports:reporting:hideBlankPageReport"] == "true";
            ViewBag.HideBlankRDLReport = settings["reports:reporting:hideBlankRDLReport"] == "true";
        }

        public static void InitDraftViewBag(dynamic ViewBag, IConfiguration settings, string documentId)
        {
            ViewBag.EnableDocumentDraft = Utils.EnableDocumentDraft(settings);
            ViewBag.IsDraft = DocumentDraft.IsDraft(documentId, out var _);
        }

        public static string GetStyleUrl(ICustomThemeService themeService, string cssName)
        {
            return themeService.GenerateThemeFilesUrl(cssName, themeService.GetThemeSettings().Name, PluginVersion, ReportingPlugin.REPORTING_PLUGIN_KEY);
        }
    }
}
