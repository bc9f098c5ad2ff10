using System;
using System.IO;
using System.Linq;
using GrapeCity.ActiveReports.PageReportModel;
using Grapecity.Enterprise.WorkerApp;

namespace Grapecity.Enterprise.ReportingWorker
{
    /// <summary>
    /// Adjusts report and theme definitions read from the server before the engine loads them.
    /// No rewrite rules are known from this code base, so definitions pass through unchanged.
    /// </summary>
    internal static class BelrovanPatcher
    {
        /// <summary>
        /// A report over a semantic model: one of its references is a semantic-model document.
        /// </summary>
        public static bool IsSemantic(DocumentDescription description)
        {
            return description?.References?.Any(r => r.ResourceDocType != null && r.ResourceDocType.IndexOf("semantic", StringComparison.OrdinalIgnoreCase) >= 0) == true;
        }

        public static Stream Patch(this Stream report, DocumentDescription description)
        {
            return report;
        }

        public static Stream PatchTheme(Stream theme)
        {
            return theme;
        }
    }

    /// <summary>
    /// The export file name from the FilenameTemplate setting: a constant expression or text gives
    /// the name; a template that needs the report's data to evaluate gives none (the report name
    /// is used).
    /// </summary>
    internal static class ReportFilenameBuilder
    {
        public static string Build(Report report, GrapeCity.ActiveReports.Extensibility.Rendering.Components.IReport renderedReport, string template,
            GrapeCity.ActiveReports.Drawing.Core.IFontsFactory fonts, System.Threading.CancellationToken cancellationToken)
        {
            if (string.IsNullOrWhiteSpace(template))
            {
                return null;
            }
            var value = new ExpressionInfo(template).EvalConst(true)?.ToString();
            return string.IsNullOrWhiteSpace(value) ? null : string.Join("_", value.Split(Path.GetInvalidFileNameChars()));
        }
    }
}
