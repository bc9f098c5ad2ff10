/*
 * Fills a dynamic MVC ViewBag for the report designer with report identity, theme and chart-wizard
 * settings from configuration, and draft and approval flags.
 */
using Microsoft.Extensions.Configuration;
using Grapecity.Enterprise.Server.Services;

namespace Belrovan.Server.Controllers
{
    public static class DesignUtils
    {
        public static void InitViewBag(dynamic ViewBag, string reportType = "", string templateId = "", bool readOnly = false)
        {
            ViewBag.ReportType = reportType;
            ViewBag.TemplateId = templateId;
            ViewBag.ReadOnly = readOnly;
        }

        public static void InitDesignerViewBag(dynamic ViewBag, IConfiguration settings, ICustomThemeService themeService)
        {
            ViewBag.Theme = themeService.GetThemeSettings().Name;
            ViewBag.DesignerStylesUrl = PreviewUtils.GetStyleUrl(themeService, "designer-app");
            // Only the exact lowercase string "true" enables the wizard; a missing key or "True"
            // leaves it off.
            ViewBag.EnableChartWizard = settings["reports:reporting:enableChartWizard"] == "true";
        }

        public static void InitDraftViewBag(dynamic ViewBag, IConfiguration settings, IDocumentDraftService draftService = null, string documentId = "")
        {
            ViewBag.EnableDocumentDraft = Utils.EnableDocumentDraft(settings);
            // An empty documentId counts as a draft; the out value from IsDraft is discarded.
            ViewBag.IsDraft = string.IsNullOrEmpty(documentId) || Grapecity.Enterprise.Server.Storage.DocumentDraft.IsDraft(documentId, out var _);
            // Short-circuiting means draftService is called only when documentId is non-empty and
            // IsDraft is true.
            ViewBag.IsApproval = !string.IsNullOrEmpty(documentId) && ViewBag.IsDraft && draftService.IsApproval(ViewBag.DocumentId);
        }
    }
}
