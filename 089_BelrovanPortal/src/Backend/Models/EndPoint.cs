/*
 * Describes one backend-defined endpoint. BackendClient.FixEndPointUrl may rewrite Url after it is
 * loaded.
 */
namespace Belrovan.Portal.Backend.Models
{
    public class EndPoint
    {
        public string Url { get; set; }

        public bool AuthorizationRequired { get; set; }

        public bool IsApp { get; set; }

        public bool Licenseable { get; set; }

        public string PluginKey { get; set; }
    }
}
