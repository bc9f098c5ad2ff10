// Stand-in for GrapeCity.ActiveReports.Drawing (the maker's reporting engine): font descriptions
// and the fonts factory a renderer takes its fonts from.
using System;
using GrapeCity.Documents.Text;

namespace GrapeCity.ActiveReports.Drawing
{
    public enum FontStyle
    {
        Normal,
        Italic
    }

    public enum FontWeight
    {
        Thin = 100,
        Light = 300,
        Normal = 400,
        Medium = 500,
        SemiBold = 600,
        Bold = 700,
        Black = 900
    }

    [Flags]
    public enum FontDecoration
    {
        None = 0,
        Underline = 1,
        LineThrough = 2
    }

    public sealed class FontInfo : IEquatable<FontInfo>
    {
        public FontInfo(string family, float size, FontStyle style = FontStyle.Normal, FontWeight weight = FontWeight.Normal, FontDecoration decoration = FontDecoration.None)
        {
            Family = family;
            Size = size;
            Style = style;
            Weight = weight;
            Decoration = decoration;
        }

        public string Family { get; }

        public float Size { get; }

        public FontStyle Style { get; }

        public FontWeight Weight { get; }

        public FontDecoration Decoration { get; }

        public bool Equals(FontInfo other) => other != null && Family == other.Family && Size == other.Size && Style == other.Style && Weight == other.Weight && Decoration == other.Decoration;

        public override bool Equals(object obj) => Equals(obj as FontInfo);

        public override int GetHashCode() => HashCode.Combine(Family, Size, Style, Weight, Decoration);
    }
}

namespace GrapeCity.ActiveReports.Drawing.Core
{
    using GrapeCity.ActiveReports.Drawing;

    public interface IFontsFactory
    {
        FontCollection GetFonts(FontInfo fontInfo);
    }
}
