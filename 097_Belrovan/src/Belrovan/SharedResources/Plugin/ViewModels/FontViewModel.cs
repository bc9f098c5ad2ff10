using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Newtonsoft.Json;

namespace Belrovan.SharedResources.Plugin.ViewModels
{
    /// <summary>
    /// A font document as posted: a local font file (base64 in LocalFontData) or a web font
    /// (FontType "web", stored as {"url": ...} and served back as JSON).
    /// </summary>
    public class FontViewModel
    {
        public string Id { get; set; }
        public string Title { get; set; }
        public string Comment { get; set; }
        public string Ext { get; set; }
        public string FontType { get; set; }
        public string Url { get; set; } = string.Empty;
        public string LocalFontData { get; set; }
        public List<string> TagIds { get; set; } = new List<string>();

        public Stream ToAttachmentStream()
        {
            if (FontType == "local")
            {
                var data = (LocalFontData ?? string.Empty).Replace("data:application/octet-stream;base64,", "");
                return new MemoryStream(Convert.FromBase64String(data));
            }
            return new MemoryStream(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(new { url = Url })));
        }
    }
}
