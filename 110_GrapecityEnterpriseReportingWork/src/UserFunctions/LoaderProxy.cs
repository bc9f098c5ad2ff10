/*
 * Compiles report custom code in C# or VB and combines the resulting instances into one dynamic
 * module through Eval.CreateCustomCodeModule. Each source is first placed inside a generated Code
 * class that adds a ReportProxy Report property and an IsDBNull helper. It is compiled against
 * this assembly, the assemblies defining Parameter and ReportProxy, and the assemblies listed in
 * configuration. Results are cached by an MD5 hash of the code plus the configured assemblies and
 * namespaces. User functions are kept in a static dictionary with one entry per language; other
 * sources go in the injected IMemoryCache. Declared class instances are created by class name and
 * assigned to same-named writable properties of each compiled instance.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Reflection;
using GrapeCity.ActiveReports.Core.Scripting;
using GrapeCity.ActiveReports.Expressions.Remote.GlobalDataTypes;
using GrapeCity.ActiveReports.Rendering.Tools;
using System.Text;
using GrapeCity.ActiveReports.Core.Rendering.Remote;
using System.Diagnostics;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Caching.Memory;
using System.Xml.XPath;
using ReportingPayloads.Worker;

namespace Grapecity.Enterprise.ReportingWorker.UserFunctions
{
    /// <summary>
    /// Proxy object to load custom code assemblies in a clean AppDomain.
    /// </summary>
    internal sealed class LoaderProxy : MarshalByRefObject
    {
        /// <summary>
        /// Root configuration section; it holds CSharp and VisualBasic subsections, each with
        /// Assemblies and Namespaces string arrays.
        /// </summary>
        private const string ConfigPath = "UserFunctionsReferences";
        private readonly IMemoryCache _cache;
        /// <summary>
        /// Static, so it is shared by every LoaderProxy. It holds only the latest user-function
        /// result per language, keyed by the language's integer value.
        /// </summary>
        private static readonly ConcurrentDictionary<int, CacheEntry> _cacheUserFunctions = new ConcurrentDictionary<int, CacheEntry>();

        public class CacheEntry
        {
            public string Hash { get; set; }
            public UserFunctionsResult Result { get; set; }
        }

        private IAssemblyLoader AssemblyLoader { get; set; }
        private IInstanceFactory InstanceFactory { get; set; }
        /// <summary>
        /// Directory of the core library that defines AppDomain; configured assembly file names are
        /// resolved relative to it.
        /// </summary>
        private readonly string _dotnetPath = Path.GetDirectoryName(AppDomain.CurrentDomain.GetType().Assembly.Location);

        public LoaderProxy(IAssemblyLoader assemblyLoader, IInstanceFactory instanceFactory, IMemoryCache cache)
        {
            AssemblyLoader = assemblyLoader;
            InstanceFactory = instanceFactory;
            _cache = cache;
        }

        /// <summary>
        /// Type.GetType is tried first; if it finds nothing, each assembly from the loader is
        /// searched and the first match is used. If the name resolves nowhere, the result is null.
        /// </summary>
        private object CreateInstance(string className)
        {
            var type = Type.GetType(className,false);
            if (type == null)
            {
                foreach (var assembly in AssemblyLoader.GetAssemblies())
                {
                    type = assembly.GetType(className, false);
                    if (type != null)
                        break;
                }
            }

            return CreateInstance(type, true);
        }

        /// <summary>
        /// With useFactory, the instance factory is tried first. Otherwise, or if the factory
        /// returns null, the parameterless constructor is used; a type without one is traced as an
        /// error and yields null.
        /// </summary>
        private object CreateInstance(Type type, bool useFactory)
        {
            if (type == null)
                return null;
            if (useFactory)
            {
                var result = InstanceFactory?.CreateInstance(type);
                if (result != null)
                    return result;
            }
            var defaultConstructor = type.GetConstructor(Type.EmptyTypes);
            if (defaultConstructor == null)
            {
                System.Diagnostics.Trace.TraceError("No default constructor found for '" + type.FullName + "'.");
                return null;
            }
            return defaultConstructor.Invoke(new object[0]);
        }

        /// <summary>
        /// Compiles every source and merges the outcomes. When class instances are declared, a
        /// successful result is replaced by a fresh instance of the same type, so the property
        /// assignments below land on a new object rather than on the instance held in the cache.
        /// </summary>
        internal UserFunctionsResult Compile(UserFunctions userFunctions, IConfiguration configuration)
            {
            var vars = GetVars(userFunctions);
            var results = new List<UserFunctionsResult>();
            foreach (var sourceCode in userFunctions.SourceCodes)
            {
                var result = Compile(sourceCode, configuration);
                if (result.Succeeded && result.Result != null && vars.Count > 0)
                {
                    result = new UserFunctionsResult
                    {
                        Succeeded = true,
                        CompilationInfos = result.CompilationInfos,
                        Result = CreateInstance(result.Result.GetType(), false)
                    };
                    // Matching is case-insensitive through the dictionary's comparer; for example,
                    // an instance named "helper" fills a writable property "Helper". SetValue
                    // throws if the value's type does not fit the property, and nothing here
                    // catches that.
                    foreach (var prop in result.Result.GetType().GetProperties())
                    {
                        if (prop.CanWrite && vars.ContainsKey(prop.Name))
                        {
                            prop.SetValue(result.Result, vars[prop.Name]);
                        }
                    }
                }
                results.Add(result);
            }

            // Successful sources with empty code contribute a null instance, which Eval keeps as
            // null. Only failed results contribute compilation messages.
            var resultsInstances = results.Where(cr => cr.Succeeded).Select(cr => cr.Result).ToArray();
            var resultsCompilationInfos = results.Where(cr => !cr.Succeeded).SelectMany(cr => cr.CompilationInfos).ToArray();
            // If no source succeeded, the module is null. Succeeded is false whenever any source
            // failed, yet Result still holds the module built from the sources that did compile.
            var customCodeModule = resultsInstances.Length > 0 ? Eval.CreateCustomCodeModule(resultsInstances, AssemblyLoader) : null;

            return new UserFunctionsResult
            {
                Result = customCodeModule,
                CompilationInfos = resultsCompilationInfos,
                Succeeded = resultsCompilationInfos.Length == 0
            };
        }

        /// <summary>
        /// Each declared instance is created by class name; unresolvable classes are skipped, and
        /// when an instance name repeats, the first one wins.
        /// </summary>
        private Dictionary<string, object> GetVars(UserFunctions userFunctions)
        {
            var results = new Dictionary<string, object>(StringComparer.InvariantCultureIgnoreCase);
            var instances = userFunctions.ClassInstances;
            foreach (var instance in instances ?? Enumerable.Empty<CodeClassInstance>())
            {
                var value = CreateInstance(instance.ClassName);
                if (value != null && !results.ContainsKey(instance.InstanceName))
                    results.Add(instance.InstanceName, value);
            }
            return results;
        }

        private UserFunctionsResult Compile(SourceCode sourceCode, IConfiguration configuration)
        {
            // Any language other than C_Sharp reads the VisualBasic section.
            var sectionName = sourceCode.Language == Language.C_Sharp ? "CSharp" : "VisualBasic";
            var section = configuration.GetSection(ConfigPath).GetSection(sectionName);

            var userConfigAssemblies = section.GetSection("Assemblies").Get<string[]>() ?? Array.Empty<string>();
            var userConfigNamespaces = section.GetSection("Namespaces").Get<string[]>() ?? Array.Empty<string>();
            // The configured assemblies and namespaces are part of the key, so changing either
            // causes a recompile even when the code is unchanged.
            var hash = ComputeHash(sourceCode.Code + string.Join(',', userConfigAssemblies) + string.Join(',', userConfigNamespaces));
            if (sourceCode.Type == SourceCodeType.UserFunction)
            {
                // A cached result is reused only when the stored hash matches. New user-function
                // code for the same language replaces the single stored entry. Two concurrent
                // compiles may both run, and the last write is kept.
                if (_cacheUserFunctions.TryGetValue((int)sourceCode.Language, out var entry) && entry.Hash == hash)
                    return entry.Result;
                var newEntry = new CacheEntry
                {
                    Hash = hash,
                    Result = CompileImpl(sourceCode, userConfigAssemblies, userConfigNamespaces),
                };
                _ = _cacheUserFunctions.AddOrUpdate((int)sourceCode.Language, (x) => newEntry, (_, _) => newEntry);
                return newEntry.Result;
            }
            else
            return _cache.GetOrCreate(hash, entry =>
            {
                // Sliding expiration evicts the compiled result after an hour without access; the
                // key is the hash alone.
                entry.SlidingExpiration = TimeSpan.FromHours(1);
                return CompileImpl(sourceCode, userConfigAssemblies, userConfigNamespaces);
            });
        }

        private UserFunctionsResult CompileImpl(SourceCode sourceCode, string[] userConfigAssemblies, string [] userConfigNamespaces)
        {
            // Each configured name is combined with the runtime directory, for example
            // "System.Xml.dll" becomes a path in that directory; an absolute path stays as given.
            // Uri.LocalPath yields a plain file path.
            var assemblies = userConfigAssemblies.Select(x=>new Uri(Path.Combine(_dotnetPath, x)).LocalPath).ToList();

            // Assembly validation comes before the empty-code check, so invalid configured
            // assemblies fail even when there is no code.
            if (!Utils.IsValidAssemblies(assemblies, out var removedAssemblies))
                return new UserFunctionsResult
                {
                    Succeeded = false,
                    Result = null,
                    CompilationInfos = new []
                    {
                        new CompilationResult
                        {
                            Message = "Invalid assemblies: " + string.Join(", ", removedAssemblies),
                            Severity = Severity.Error
                        }
                    }
                };

            // Case-insensitive set, so the same reference listed twice with different casing is
            // passed to the compiler once.
            var references = new HashSet<string>(StringComparer.InvariantCultureIgnoreCase);
            references.Add(new Uri(Assembly.GetExecutingAssembly().Location).LocalPath);
            references.Add(new Uri(typeof(Parameter).Assembly.Location).LocalPath);
            references.Add(new Uri(typeof(ReportProxy).Assembly.Location).LocalPath);
            references.UnionWith(assemblies);

            if (string.IsNullOrEmpty(sourceCode.Code))
            {
                return new UserFunctionsResult
                {
                    Succeeded = true,
                    CompilationInfos = null,
                    Result = null,
                };
            }
            var wrappedCode = WrapCode(sourceCode, userConfigNamespaces);
            var compilationFailed = !CodeCompiler.TryCompile(sourceCode.Language, wrappedCode, references.ToArray(),
                AssemblyLoader, out var assembly, out var compilationErrors, false);
            if (compilationFailed)
            {
                return new UserFunctionsResult
                {
                    Succeeded = false,
                    CompilationInfos = compilationErrors.ToArray(),
                    Result = null
                };
            }
            // create context
            var type = assembly.GetType("Code");
            if (type == null)
            {
                // no usercode, return success with null return value
                return new UserFunctionsResult
                {
                    Succeeded = true,
                    CompilationInfos = null,
                    Result = null
                };
            }
            // The generated class declares no constructor, so the implicit parameterless one is
            // used unless the user code declares constructors of its own.
            var result = CreateInstance(type, false);
            return new UserFunctionsResult
            {
                Succeeded = true,
                CompilationInfos = null,
                Result = result
            };
        }

        /// <summary>
        /// User code is pasted inside the class body, so it must consist of class members, for
        /// example "public int Twice(int x) =&gt; x * 2;". The Report property and IsDBNull follow
        /// it, and configured namespaces become using or Imports lines. Any language other than C#
        /// and VB produces an empty string.
        /// </summary>
        private string WrapCode(SourceCode sourceCode, IEnumerable<string> namespaces)
        {
            var sb = new StringBuilder();
            if (sourceCode.Language == Language.C_Sharp)
            {
                sb.AppendLine("using System;");
                foreach (var ns in namespaces)
                {
                    sb.AppendLine($"using {ns};");
                }
                sb.Append("using Grapecity.Enterprise.ReportingWorker.UserFunctions;\r\n");
                sb.Append("public class Code : MarshalByRefObject\r\n");
                sb.Append("{\r\n");
                sb.Append(sourceCode.Code);
                sb.Append("\r\npublic ReportProxy Report { get; set; }\r\n");
                sb.Append("private bool IsDBNull(object expression) => System.Convert.IsDBNull(expression);\r\n");
                sb.Append("}");
            }
            else if (sourceCode.Language == Language.VB)
            {
                sb.AppendLine("Imports System");
                sb.AppendLine("Imports Microsoft.VisualBasic");
                foreach (var ns in namespaces)
                {
                    sb.AppendLine($"Imports {ns}");
                }

                sb.Append("Imports Grapecity.Enterprise.ReportingWorker.UserFunctions\r\n");
                sb.Append("Public Class Code\r\nInherits MarshalByRefObject\r\n");
                sb.Append(sourceCode.Code);
                sb.Append("\r\nPublic Property Report As ReportProxy\r\n");
                sb.Append("Private Function IsDBNull(ByVal expression As Object) As Boolean\r\nReturn System.Convert.IsDBNull(expression)\r\nEnd Function");
                sb.Append("\r\nEnd Class");
            }
            return sb.ToString();
        }

        private Assembly LoadAssembly(string assemblyName)
        {
            return AssemblyLoader.LoadFromAssemblyName(new AssemblyName(assemblyName));
        }

        /// <summary>
        /// BitConverter formats the MD5 bytes as uppercase hex pairs joined by dashes; the string
        /// serves only as a cache key.
        /// </summary>
        private static string ComputeHash(string code)
        {
            return BitConverter.ToString(HashCalculator.ComputeMD5(Encoding.UTF8.GetBytes(code)));
        }
    }
}
