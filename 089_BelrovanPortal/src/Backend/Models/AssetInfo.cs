/*
 * Models one plugin asset from the backend. BackendClient fills Version from Url when the backend
 * leaves it empty.
 */
namespace Belrovan.Portal.Backend.Models
{
    public class AssetInfo
    {
        public bool Licenseable { get; set; }
        public string PluginKey { get; set; }

        public string Version { get; set; }

        public string Target;
        public string Name;
        public string ContentType;
        public string Url;
        public bool IsThemeCss;
        public bool OmitOnMobile;
    }
}
