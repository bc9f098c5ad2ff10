/*
 * Registers the sso-integration plugin and exposes /api/integration/sso as an endpoint that
 * requires no authorization.
 */
using Grapecity.Enterprise.Server.Plugins;

namespace Grapecity.Enterprise.Server.Integration
{
    public class SsoPlugin : ServerPlugin
    {
        public SsoPlugin():base("sso-integration", "sso-integration")
        {
            EndPoints = new[] { new EndPoint {
                Url = "/api/integration/sso",
                AuthorizationRequired = false
            } };
        }
    }
}
