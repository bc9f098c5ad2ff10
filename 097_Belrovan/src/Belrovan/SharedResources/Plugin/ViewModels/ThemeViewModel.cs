using System.IO;
using System.Xml;

namespace Belrovan.SharedResources.Plugin.ViewModels
{
    /// <summary>
    /// A theme document as the theme designer posts it: document fields plus the theme itself,
    /// written to storage as theme XML.
    /// </summary>
    public class ThemeViewModel
    {
        internal const string ThemeNamespace = "http://www.datadynamics.com/sidewinder/theme";

        public string Id { get; set; }
        public string Title { get; set; }
        public string Comment { get; set; }
        public Theme Info { get; set; }

        /// <summary>
        /// Theme XML in the layout of the built-in themes. Each font element starts with Family
        /// then Name (the custom font file), which ThemeService.ModifyThemeReference relies on.
        /// </summary>
        public Stream ToAttachmentStream()
        {
            var info = Info ?? new Theme();
            var stream = new MemoryStream();
            using (var writer = XmlWriter.Create(stream, new XmlWriterSettings { Indent = true, CloseOutput = false }))
            {
                writer.WriteStartDocument();
                writer.WriteStartElement("Theme", ThemeNamespace);
                writer.WriteStartElement("Colors", ThemeNamespace);
                WriteValue(writer, "Dark1", info.Dark1);
                WriteValue(writer, "Dark2", info.Dark2);
                WriteValue(writer, "Light1", info.Light1);
                WriteValue(writer, "Light2", info.Light2);
                WriteValue(writer, "Accent1", info.Accent1);
                WriteValue(writer, "Accent2", info.Accent2);
                WriteValue(writer, "Accent3", info.Accent3);
                WriteValue(writer, "Accent4", info.Accent4);
                WriteValue(writer, "Accent5", info.Accent5);
                WriteValue(writer, "Accent6", info.Accent6);
                WriteValue(writer, "Hyperlink", info.Hyperlink);
                WriteValue(writer, "HyperlinkFollowed", info.HyperlinkFollowed);
                WriteValue(writer, "ScrollbarThumb", info.ScrollbarThumb);
                WriteValue(writer, "ScrollbarTrack", info.ScrollbarTrack);
                writer.WriteEndElement();
                writer.WriteStartElement("Fonts", ThemeNamespace);
                WriteFont(writer, "MajorFont", info.MajorFontFamily, info.MajorFontName, info.MajorFontStyle, info.MajorFontSize, info.MajorFontWeight);
                WriteFont(writer, "MinorFont", info.MinorFontFamily, info.MinorFontName, info.MinorFontStyle, info.MinorFontSize, info.MinorFontWeight);
                writer.WriteEndElement();
                writer.WriteEndElement();
                writer.WriteEndDocument();
            }
            stream.Position = 0;
            return stream;
        }

        private static void WriteFont(XmlWriter writer, string element, string family, string name, string style, string size, string weight)
        {
            writer.WriteStartElement(element, ThemeNamespace);
            writer.WriteElementString("Family", ThemeNamespace, family ?? string.Empty);
            writer.WriteElementString("Name", ThemeNamespace, name ?? string.Empty);
            WriteValue(writer, "Style", style);
            WriteValue(writer, "Size", size);
            WriteValue(writer, "Weight", weight);
            writer.WriteEndElement();
        }

        private static void WriteValue(XmlWriter writer, string element, string value)
        {
            if (value != null)
            {
                writer.WriteElementString(element, ThemeNamespace, value);
            }
        }
    }
}
