/*
 * Exposes each PluginInfo to GraphQL as an object with string fields key and version, both read
 * from the resolved source object.
 */
using GraphQL.Types;
using Grapecity.Enterprise.Server.Plugins;

namespace Grapecity.Enterprise.Server.Controllers.GraphQl
{
    public class PluginType : ObjectGraphType<PluginInfo>
    {
        public PluginType()
        {
            Field<StringGraphType>("key", "Plugin Key", resolve: x => x.Source.Key);
            Field<StringGraphType>("version", "Plugin Version", resolve: x => x.Source.Assembly.GetName().Version.ToString());
        }
    }
}
