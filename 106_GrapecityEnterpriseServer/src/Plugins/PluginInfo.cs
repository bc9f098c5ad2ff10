using System.IO;
using System.Reflection;

namespace Grapecity.Enterprise.Server.Plugins
{
    /// <summary>
    /// A plug-in as the server holds it: the plug-in object with the assembly and folder it came
    /// from and its place in the load order.
    /// </summary>
    public class PluginInfo
    {
        public PluginInfo(IServerPlugin module, DirectoryInfo directory = null, Assembly assembly = null)
        {
            Module = module;
            Assembly = assembly ?? module.GetType().Assembly;
            Directory = directory ?? (string.IsNullOrEmpty(Assembly.Location) ? null : new FileInfo(Assembly.Location).Directory);
        }

        public IServerPlugin Module { get; }
        public Assembly Assembly { get; }
        public DirectoryInfo Directory { get; }
        public string Key => Module.Key;

        /// <summary>
        /// The namespace the plug-in's embedded views and files sit under.
        /// </summary>
        public string RootNamespace => Module.GetType().Namespace;

        public int Priority { get; private set; }

        public PluginInfo SetPriority(int priority)
        {
            Priority = priority;
            return this;
        }
    }
}
