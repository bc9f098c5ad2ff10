/*
 * Mutable value type holding a URL with authorization and app flags.
 */
namespace Grapecity.Enterprise.Server.Plugins
{
    public struct EndPoint
    {

        public string Url { get; set; }

        public bool AuthorizationRequired { get; set; }

        public bool IsApp { get; set; }
    }
}
