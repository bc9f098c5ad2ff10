/*
 * Wraps a sequence of server plugins in a fixed snapshot and exposes it both as the
 * licensed-plugin service and as an enumerable.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.Immutable;
using Grapecity.Enterprise.Server.Plugins;

namespace Grapecity.Enterprise.Server;

public class LicensedPlugins : ILicensedPlugins, IEnumerable<IServerPlugin>
{
    private readonly IEnumerable<IServerPlugin> _pluginList;

    public LicensedPlugins(IEnumerable<IServerPlugin> pluginList)
    {
        // Later changes to the source sequence are not seen here.
        _pluginList = pluginList.ToImmutableList();
    }

    public IEnumerator<IServerPlugin> GetEnumerator()
    {
        return _pluginList.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return _pluginList.GetEnumerator();
    }
}
