namespace Belrovan.SharedResources.Plugin;

/// <summary>
/// A report theme as stored in a "theme" document's attachment (theme XML read by ThemeDescriber
/// and written by ThemeViewModel.ToAttachmentStream): colour slots and the major/minor fonts.
/// </summary>
public class Theme
{
    public string Dark1 { get; set; }
    public string Dark2 { get; set; }
    public string Light1 { get; set; }
    public string Light2 { get; set; }
    public string Accent1 { get; set; }
    public string Accent2 { get; set; }
    public string Accent3 { get; set; }
    public string Accent4 { get; set; }
    public string Accent5 { get; set; }
    public string Accent6 { get; set; }
    public string Hyperlink { get; set; }
    public string HyperlinkFollowed { get; set; }
    public string ScrollbarThumb { get; set; }
    public string ScrollbarTrack { get; set; }

    public string MajorFontFamily { get; set; }
    public string MajorFontName { get; set; }
    public string MajorFontStyle { get; set; }
    public string MajorFontSize { get; set; }
    public string MajorFontWeight { get; set; }

    public string MinorFontFamily { get; set; }
    public string MinorFontName { get; set; }
    public string MinorFontStyle { get; set; }
    public string MinorFontSize { get; set; }
    public string MinorFontWeight { get; set; }
}
