// Stand-in for GrapeCity.ActiveReports.Extensibility (the maker's reporting engine): the rendered
// report and the services a renderer asks for.
using System;
using System.IO;

namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components
{
    using GrapeCity.ActiveReports.Drawing;

    public class Style
    {
        public string BackgroundColor { get; set; }
    }

    public class ReportBody
    {
        public Style Style { get; } = new Style();
    }

    public enum EvalPosition
    {
        Top,
        Center,
        Bottom
    }

    public class EvaluationBannerSettings
    {
        public EvalPosition Position { get; set; }

        public string Text { get; set; }

        public System.Drawing.Color Color { get; set; }

        public FontInfo Font { get; set; }
    }

    /// <summary>
    /// A rendered report.
    /// </summary>
    public interface IReport
    {
        ReportBody Body { get; }

        void SetCustomEvaluationBanner(EvaluationBannerSettings settings);
    }
}

namespace GrapeCity.ActiveReports.Extensibility.Rendering
{
    public class ImageInfo
    {
        public Stream Stream { get; set; }

        public string MimeType { get; set; }
    }

    public interface IImageConverterService
    {
        ImageInfo Convert(ImageInfo imageInfo);
    }

    public interface IReportInformationService
    {
        DateTime ExecutionTime { get; }

        string UserID { get; }

        string Language { get; }

        string ReportFolder { get; }

        string ReportName { get; }
    }
}

namespace GrapeCity.ActiveReports.Rendering.Tools
{
    using System.Drawing;

    public static class ColorExtensions
    {
        /// <summary>
        /// An RDL color: a name ("Red") or "#RRGGBB"/"#AARRGGBB".
        /// </summary>
        public static Color ToColor(this string value)
        {
            if (value.StartsWith("#"))
            {
                var argb = Convert.ToInt32(value.Substring(1), 16);
                return value.Length == 7 ? Color.FromArgb(255, Color.FromArgb(argb)) : Color.FromArgb(argb);
            }
            return Color.FromName(value);
        }
    }
}
