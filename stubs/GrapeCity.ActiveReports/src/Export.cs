// Stand-in for the export modules of GrapeCity.ActiveReports (the maker's reporting engine): the
// export settings are real (read from name/value settings); the data exports (CSV, JSON, XML,
// text, CSV data) write the report's data sets' rows; laying a report out into PDF, Excel, Word,
// HTML or images is the engine's work and is not rebuilt here.
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Threading;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Drawing.Core;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;

namespace GrapeCity.ActiveReports
{
    using System.Collections.Generic;
    using System.Linq;
    using GrapeCity.ActiveReports.Rendering;

    /// <summary>
    /// Writing a report's data sets as delimited text.
    /// </summary>
    internal static class DataWriter
    {
        public static IReadOnlyList<DataSetResult> DataSets(IReport report, string what) =>
            (report as DataReport)?.DataSets ?? throw StandIn.NotAvailable(what);

        public static string Format(object value) => Convert.ToString(value is DateTime d ? d.ToString("o", CultureInfo.InvariantCulture) : value, CultureInfo.InvariantCulture) ?? string.Empty;

        public static void WriteDelimited(DataSetResult dataSet, TextWriter writer, string columnsDelimiter, string rowsDelimiter, string quote, CancellationToken cancellationToken)
        {
            string Cell(object value)
            {
                var text = Format(value);
                return text.Contains(columnsDelimiter) || text.Contains(quote) || text.Contains('\n') || text.Contains('\r')
                    ? quote + text.Replace(quote, quote + quote) + quote
                    : text;
            }
            writer.Write(string.Join(columnsDelimiter, dataSet.Columns.Select(c => Cell(c))));
            foreach (var row in dataSet.Rows)
            {
                cancellationToken.ThrowIfCancellationRequested();
                writer.Write(rowsDelimiter);
                writer.Write(string.Join(columnsDelimiter, row.Select(Cell)));
            }
            writer.Write(rowsDelimiter);
        }
    }

    public static class NameValueCollectionExtensions
    {
        /// <summary>
        /// Sets each public writable property of target that a setting of the same name (ignoring
        /// case) gives; values convert with the invariant culture, enum names ignore case.
        /// onlyExisted: when true, a setting that converts to nothing is an error.
        /// </summary>
        public static void ApplyTo(this NameValueCollection settings, object target, bool onlyExisted = true)
        {
            foreach (PropertyDescriptor property in TypeDescriptor.GetProperties(target))
            {
                if (property.IsReadOnly) continue;
                foreach (var key in settings.AllKeys)
                {
                    if (!string.Equals(key, property.Name, StringComparison.OrdinalIgnoreCase)) continue;
                    var text = settings[key];
                    try
                    {
                        var value = property.PropertyType.IsEnum
                            ? Enum.Parse(property.PropertyType, text, true)
                            : property.Converter.ConvertFromString(null, CultureInfo.InvariantCulture, text);
                        property.SetValue(target, value);
                    }
                    catch (Exception ex) when (!onlyExisted && (ex is FormatException || ex is ArgumentException || ex is NotSupportedException))
                    {
                    }
                }
            }
        }
    }

    public class WatermarkSettings
    {
        public FontInfo Font { get; set; }

        public string Title { get; set; }

        public float Angle { get; set; }

        public System.Drawing.Color Color { get; set; }
    }

    /// <summary>
    /// Measures text with the fonts of a fonts factory.
    /// </summary>
    public class TextMetricsProvider
    {
        public TextMetricsProvider(IFontsFactory fonts)
        {
            Fonts = fonts;
        }

        public IFontsFactory Fonts { get; }
    }

    public class BitmapRenderersFactory
    {
        public BitmapRenderersFactory(IFontsFactory fonts)
        {
            Fonts = fonts;
        }

        public IFontsFactory Fonts { get; }
    }

    public static class EncryptedOpenXmlTools
    {
        /// <summary>
        /// Writes the OpenXML package from source to target encrypted with the password.
        /// </summary>
        public static void Export(Stream source, Stream target, string password)
        {
            throw StandIn.NotAvailable("OpenXML encryption");
        }
    }
}

namespace GrapeCity.ActiveReports.Export.Excel.Page
{
    public class DataCsvSettings
    {
        public string ColumnsDelimiter { get; set; } = ",";

        public string RowsDelimiter { get; set; } = "\r\n";

        public string QuotationSymbol { get; set; } = "\"";
    }

    public class DataXlsxSettings
    {
        public string FileFormat { get; set; }

        public bool UseCompression { get; set; }

        public bool RightToLeft { get; set; }

        public bool AllowImages { get; set; }

        public bool AutoRowsHeight { get; set; }
    }

    public class DataExcelExport
    {
        public DataExcelExport(TextMetricsProvider textMetrics, BitmapRenderersFactory bitmaps, Action<Stream, Stream, string> encrypt) { }

        /// <summary>
        /// One CSV per data set, named after it.
        /// </summary>
        public void ExportToCsv(IReport report, Func<string, TextWriter> createWriter, DataCsvSettings settings)
        {
            foreach (var dataSet in DataWriter.DataSets(report, "CSV data export"))
            {
                var writer = createWriter(dataSet.Name);
                DataWriter.WriteDelimited(dataSet, writer, settings.ColumnsDelimiter, settings.RowsDelimiter, settings.QuotationSymbol, CancellationToken.None);
                writer.Flush();
            }
        }

        public void ExportToXlsx(IReport report, Stream stream, DataXlsxSettings settings, CancellationToken cancellationToken)
        {
            throw StandIn.NotAvailable("Excel data export");
        }
    }


    public enum LayoutMode { Paginated, Galley }

    public enum ExcelOutputFormat { Xlsx, Xls }

    public class ExcelExportSettings
    {
        public ExcelExportSettings(NameValueCollection settings) { settings.ApplyTo(this, onlyExisted: false); }

        public LayoutMode LayoutMode { get; set; }

        public ExcelOutputFormat OutputFormat { get; set; }

        public bool MultiSheet { get; set; }

        public bool UseDefaultPalette { get; set; }
    }

    public class ExcelExport
    {
        public ExcelExport(TextMetricsProvider textMetrics, BitmapRenderersFactory bitmaps, Action<Stream, Stream, string> encrypt) { }

        public void Export(IReport report, Stream stream, CancellationToken cancellationToken, ExcelExportSettings settings)
        {
            throw StandIn.NotAvailable("Excel export");
        }
    }
}

namespace GrapeCity.ActiveReports.Export.Pdf.Page
{
    public class PdfPageSettings
    {
        public bool IsPaginated { get; set; } = true;
    }

    public class PdfSettings
    {
        public PdfSettings(NameValueCollection settings) { settings.ApplyTo(this, onlyExisted: false); }

        public WatermarkSettings Watermark { get; set; }

        public PdfPageSettings PageSettings { get; } = new PdfPageSettings();
    }

    public class PdfExport
    {
        public PdfExport(IFontsFactory fonts) { }

        public void Export(IReport report, Stream stream, PdfSettings settings, CancellationToken cancellationToken)
        {
            throw StandIn.NotAvailable("PDF export");
        }
    }
}

namespace GrapeCity.ActiveReports.Core.Export.Html.Page
{
    using GrapeCity.ActiveReports.Export.Svg.Page;

    using GrapeCity.ActiveReports.PageReportModel;

    public enum RenderMode { Paginated, Flow }

    public class HtmlSettings
    {
        public HtmlSettings(NameValueCollection settings) { settings.ApplyTo(this, onlyExisted: false); }

        public TargetDeviceKind Target { get; set; }

        public RenderMode Mode { get; set; }

        public bool EmbedImages { get; set; }

        public bool StyleStream { get; set; }

        public bool OutputTOC { get; set; }
    }

    public class HtmlStreamInfo
    {
        public string Name { get; set; }

        public string MimeType { get; set; }
    }

    public class HtmlStream
    {
        public HtmlStream(Stream stream, Uri uri)
        {
            Stream = stream;
            Uri = uri;
        }

        public Stream Stream { get; }

        public Uri Uri { get; }
    }

    public class HtmlRendering
    {
        public HtmlRendering(TextMetricsProvider textMetrics, SvgRenderersFactory svg) { }

        public void Render(IReport report, Func<HtmlStreamInfo, HtmlStream> getStream, HtmlSettings settings, CancellationToken cancellationToken)
        {
            throw StandIn.NotAvailable("HTML rendering");
        }
    }
}

namespace GrapeCity.ActiveReports.Export.Text.Page
{
    using GrapeCity.ActiveReports.PageReportModel;

    public class CsvExportSettings
    {
        public string ColumnsDelimiter { get; set; } = ",";

        public string RowsDelimiter { get; set; } = "\r\n";

        public string QuotationSymbol { get; set; } = "\"";
    }

    public static class CsvExport
    {
        /// <summary>
        /// The data sets one after another, each with its header row.
        /// </summary>
        public static void Export(IReport report, TextWriter writer, CancellationToken cancellationToken, CsvExportSettings settings)
        {
            foreach (var dataSet in DataWriter.DataSets(report, "CSV export"))
            {
                DataWriter.WriteDelimited(dataSet, writer, settings.ColumnsDelimiter, settings.RowsDelimiter, settings.QuotationSymbol, cancellationToken);
            }
            writer.Flush();
        }
    }

    public class JsonExportSettings
    {
        public bool Formatted { get; set; }
    }

    public static class JsonExport
    {
        /// <summary>
        /// {"DataSetName": [{"Column": value, ...}, ...], ...}
        /// </summary>
        public static void Export(IReport report, TextWriter writer, CancellationToken cancellationToken, JsonExportSettings settings)
        {
            var data = DataWriter.DataSets(report, "JSON export").ToDictionary(
                d => d.Name,
                d => d.Rows.Select(r => d.Columns.Select((c, i) => (c, v: r[i])).ToDictionary(x => x.c, x => x.v)).ToList());
            writer.Write(System.Text.Json.JsonSerializer.Serialize(data, new System.Text.Json.JsonSerializerOptions { WriteIndented = settings.Formatted }));
            writer.Flush();
        }
    }

    public class XmlExportSettings
    {
        public bool Formatted { get; set; }
    }

    public static class XmlExport
    {
        /// <summary>
        /// &lt;Report Name="..."&gt;&lt;DataSet Name="..."&gt;&lt;Row&gt;&lt;Column&gt;value...
        /// </summary>
        public static void Export(IReport report, TextWriter writer, CancellationToken cancellationToken, XmlExportSettings settings)
        {
            var dataReport = report as GrapeCity.ActiveReports.Rendering.DataReport;
            var root = new System.Xml.Linq.XElement("Report", new System.Xml.Linq.XAttribute("Name", dataReport?.Definition?.Name ?? string.Empty),
                DataWriter.DataSets(report, "XML export").Select(d => new System.Xml.Linq.XElement("DataSet", new System.Xml.Linq.XAttribute("Name", d.Name),
                    d.Rows.Select(r => new System.Xml.Linq.XElement("Row",
                        d.Columns.Select((c, i) => new System.Xml.Linq.XElement(System.Xml.XmlConvert.EncodeLocalName(c), DataWriter.Format(r[i]))))))));
            root.Save(writer, settings.Formatted ? System.Xml.Linq.SaveOptions.None : System.Xml.Linq.SaveOptions.DisableFormatting);
            writer.Flush();
        }
    }

    public class TxtSettings
    {
        public string LineEnding { get; set; } = "\\r\\n";
    }

    public static class TxtExport
    {
        /// <summary>
        /// The report definition laid out for text output.
        /// </summary>
        public static Report PrepareReport(IReport report, TxtSettings settings, ResourceLocator resourceLocator)
        {
            return (report as GrapeCity.ActiveReports.Rendering.DataReport)?.Definition ?? throw StandIn.NotAvailable("Text export");
        }

        /// <summary>
        /// The data sets as tab-separated lines.
        /// </summary>
        public static void Export(IReport report, TextWriter writer, TxtSettings settings, CancellationToken cancellationToken)
        {
            foreach (var dataSet in DataWriter.DataSets(report, "Text export"))
            {
                DataWriter.WriteDelimited(dataSet, writer, "\t", settings.LineEnding, "\"", cancellationToken);
            }
            writer.Flush();
        }
    }
}

namespace GrapeCity.ActiveReports.Export.Svg.Page
{
    public class SvgRenderersFactory
    {
        public SvgRenderersFactory(IFontsFactory fonts)
        {
            Fonts = fonts;
        }

        public IFontsFactory Fonts { get; }
    }

}

namespace GrapeCity.ActiveReports.Export.Image.Page
{
    using GrapeCity.ActiveReports.ImageRenderers.PageControl;

    public enum ImageFormats { Png, Jpeg, Gif, Bmp, Tiff, Emf }

    public class ImageRenderingSettings
    {
        public System.Drawing.Color BackgroundColor { get; set; }

        public PageControllerSettings PageSettings { get; set; } = new PageControllerSettings();

        public WatermarkSettings Watermark { get; set; }

        public ImageFormats OutputFormat { get; set; }

        public short DpiX { get; set; } = 96;

        public short DpiY { get; set; } = 96;
    }

    public class ImageRendering
    {
        public ImageRendering(IFontsFactory fonts, BitmapRenderersFactory bitmaps) { }

        public void Render(IReport report, Func<int, Stream> getPageStream, ImageRenderingSettings settings, CancellationToken cancellationToken)
        {
            throw StandIn.NotAvailable("Image rendering");
        }
    }
}

namespace GrapeCity.ActiveReports.ImageRenderers.PageControl
{
    public enum PrintLayoutMode { OneLogicalPageOnSinglePhysicalPage, TwoLogicalPagesOnSinglePhysicalPage, FourLogicalPagesOnSinglePhysicalPage }

    public class PageControllerSettings
    {
        public bool IsPaginated { get; set; } = true;

        public PrintLayoutMode PrintLayoutMode { get; set; }

        public int StartPage { get; set; }

        public int EndPage { get; set; }

        public bool SizeToFit { get; set; }
    }
}

namespace GrapeCity.ActiveReports.Core.Export.Word.Settings
{
    public class WordSecurity
    {
        public string Password { get; set; }
    }
}

namespace GrapeCity.ActiveReports.Core.Export.Word
{
    using GrapeCity.ActiveReports.Core.Export.Word.Settings;

    public class WordExportSettings
    {
        public WordExportSettings(NameValueCollection settings)
        {
            settings.ApplyTo(this, onlyExisted: false);
            SecuritySettings.Password = settings["Password"];
        }

        public WordSecurity SecuritySettings { get; } = new WordSecurity();
    }

    public static class DocxRenderer
    {
        public static void Render(IReport report, Stream stream, WordExportSettings settings, BitmapRenderersFactory bitmaps, CancellationToken cancellationToken)
        {
            throw StandIn.NotAvailable("Word export");
        }
    }
}
