using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Loader;

namespace GrapeCity.Enterprise.Identity.Services
{
    /// <summary>
    /// Loads the security provider plug-ins of one folder. The contracts the host and the plug-ins
    /// share (the security provider and external identity provider contracts, and whatever the
    /// host has loaded already) come from the host's own copies, so the plug-in's types implement
    /// the host's interfaces; everything else is read from the folder.
    /// </summary>
    public class SecurityProviderLoadContext : AssemblyLoadContext
    {
        private static readonly string[] SharedAssemblies =
        {
            "GrapeCity.Enterprise.Identity.SecurityProvider",
            "GrapeCity.Enterprise.Identity.ExternalIdentityProvider",
        };

        private readonly string _folderPath;

        public SecurityProviderLoadContext(string folderPath) : base(isCollectible: false)
        {
            _folderPath = folderPath;
        }

        protected override Assembly Load(AssemblyName assemblyName)
        {
            if (SharedAssemblies.Contains(assemblyName.Name, StringComparer.OrdinalIgnoreCase))
            {
                return Default.LoadFromAssemblyName(new AssemblyName(assemblyName.Name));
            }

            var loaded = Default.Assemblies.FirstOrDefault(a => string.Equals(a.GetName().Name, assemblyName.Name, StringComparison.OrdinalIgnoreCase));
            if (loaded != null)
            {
                return loaded;
            }

            var path = Directory.EnumerateFiles(_folderPath, assemblyName.Name + ".dll", SearchOption.AllDirectories).FirstOrDefault();
            return path == null ? null : LoadFromAssemblyPath(path);
        }
    }
}
