using System.Collections.Generic;
using Grapecity.Enterprise.Server.Plugins;

namespace Grapecity.Enterprise.Server
{
    public interface ILicensedPlugins : IEnumerable<IServerPlugin>
    {
    }
}
