using System.IO;
using System.Xml;
using Belrovan.SharedResources.Plugin.ViewModels;

namespace Belrovan.SharedResources.Plugin.GraphQL;

/// <summary>
/// Reads a theme document's XML into a Theme; elements the XML lacks stay null.
/// </summary>
internal static class ThemeDescriber
{
    public static Theme Describe(Stream themeContent)
    {
        var doc = new XmlDocument { XmlResolver = null };
        doc.Load(themeContent);
        var ns = new XmlNamespaceManager(doc.NameTable);
        ns.AddNamespace("t", ThemeViewModel.ThemeNamespace);

        string Read(string path) => doc.SelectSingleNode(path, ns)?.InnerText;

        return new Theme
        {
            Dark1 = Read("/t:Theme/t:Colors/t:Dark1"),
            Dark2 = Read("/t:Theme/t:Colors/t:Dark2"),
            Light1 = Read("/t:Theme/t:Colors/t:Light1"),
            Light2 = Read("/t:Theme/t:Colors/t:Light2"),
            Accent1 = Read("/t:Theme/t:Colors/t:Accent1"),
            Accent2 = Read("/t:Theme/t:Colors/t:Accent2"),
            Accent3 = Read("/t:Theme/t:Colors/t:Accent3"),
            Accent4 = Read("/t:Theme/t:Colors/t:Accent4"),
            Accent5 = Read("/t:Theme/t:Colors/t:Accent5"),
            Accent6 = Read("/t:Theme/t:Colors/t:Accent6"),
            Hyperlink = Read("/t:Theme/t:Colors/t:Hyperlink"),
            HyperlinkFollowed = Read("/t:Theme/t:Colors/t:HyperlinkFollowed"),
            ScrollbarThumb = Read("/t:Theme/t:Colors/t:ScrollbarThumb"),
            ScrollbarTrack = Read("/t:Theme/t:Colors/t:ScrollbarTrack"),
            MajorFontFamily = Read("/t:Theme/t:Fonts/t:MajorFont/t:Family"),
            MajorFontName = Read("/t:Theme/t:Fonts/t:MajorFont/t:Name"),
            MajorFontStyle = Read("/t:Theme/t:Fonts/t:MajorFont/t:Style"),
            MajorFontSize = Read("/t:Theme/t:Fonts/t:MajorFont/t:Size"),
            MajorFontWeight = Read("/t:Theme/t:Fonts/t:MajorFont/t:Weight"),
            MinorFontFamily = Read("/t:Theme/t:Fonts/t:MinorFont/t:Family"),
            MinorFontName = Read("/t:Theme/t:Fonts/t:MinorFont/t:Name"),
            MinorFontStyle = Read("/t:Theme/t:Fonts/t:MinorFont/t:Style"),
            MinorFontSize = Read("/t:Theme/t:Fonts/t:MinorFont/t:Size"),
            MinorFontWeight = Read("/t:Theme/t:Fonts/t:MinorFont/t:Weight"),
        };
    }
}
