namespace Belrovan.SharedResources.Plugin;

/// <summary>
/// Attachment content of a web page document: the page address it shows.
/// </summary>
public class WebpageAttachment
{
    public string Url { get; set; }
}
