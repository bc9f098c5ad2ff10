// Stand-in for GrapeCity.ActiveReports.Core.Scripting and Expressions.Remote (the maker's
// reporting engine): loading the assemblies that report code and user functions compile to.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.Loader;

namespace GrapeCity.ActiveReports.Expressions.Remote.GlobalDataTypes
{
    /// <summary>
    /// The report's parameter values as expressions see them (Parameters!Name.Value).
    /// </summary>
    public class Parameters
    {
        private readonly IReadOnlyDictionary<string, object> _values;

        public Parameters(IReadOnlyDictionary<string, object> values)
        {
            _values = values ?? new Dictionary<string, object>();
        }

        public Parameter this[string name] => new Parameter(name, _values.TryGetValue(name, out var value) ? value : null);
    }

    /// <summary>
    /// Parameters!Name: its value.
    /// </summary>
    public class Parameter
    {
        public Parameter(string name, object value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; }

        public object Value { get; }
    }
}

namespace GrapeCity.ActiveReports.Core.Rendering.Remote
{
    public interface IInstanceFactory
    {
        object CreateInstance(Type type);
    }
}

namespace GrapeCity.ActiveReports.Core.Scripting
{
    public interface IAssemblyLoader : IDisposable
    {
        IEnumerable<Assembly> GetAssemblies();

        Assembly LoadFromAssemblyName(AssemblyName assemblyName);

        Assembly LoadFromStream(Stream assembly);
    }

    /// <summary>
    /// A collectible load context: what is loaded through it is unloaded on Dispose.
    /// </summary>
    public sealed class AssemblyLoader : IAssemblyLoader
    {
        private readonly AssemblyLoadContext _context = new AssemblyLoadContext(nameof(AssemblyLoader), isCollectible: true);

        public IEnumerable<Assembly> GetAssemblies() => _context.Assemblies;

        public Assembly LoadFromAssemblyName(AssemblyName assemblyName)
        {
            foreach (var assembly in AssemblyLoadContext.Default.Assemblies)
            {
                if (AssemblyName.ReferenceMatchesDefinition(assemblyName, assembly.GetName()))
                {
                    return assembly;
                }
            }
            return _context.LoadFromAssemblyName(assemblyName);
        }

        public Assembly LoadFromStream(Stream assembly) => _context.LoadFromStream(assembly);

        public void Dispose()
        {
            _context.Unload();
        }
    }
}

namespace GrapeCity.ActiveReports.Core.Rendering.Remote
{
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Reflection;

    public static class Utils
    {
        /// <summary>
        /// Assemblies user code may reference: existing files that are .NET assemblies. The others
        /// are given back in removedAssemblies.
        /// </summary>
        public static bool IsValidAssemblies(IList<string> assemblies, out IEnumerable<string> removedAssemblies)
        {
            var removed = assemblies.Where(path =>
            {
                if (!File.Exists(path)) return true;
                try
                {
                    AssemblyName.GetAssemblyName(path);
                    return false;
                }
                catch (BadImageFormatException)
                {
                    return true;
                }
            }).ToList();
            removedAssemblies = removed;
            return removed.Count == 0;
        }
    }
}
