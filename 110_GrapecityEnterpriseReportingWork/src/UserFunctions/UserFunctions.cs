using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using GrapeCity.ActiveReports.Core.Rendering.Remote;
using GrapeCity.ActiveReports.Core.Scripting;
using GrapeCity.ActiveReports.Expressions.Remote.GlobalDataTypes;
using Microsoft.CodeAnalysis;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Configuration;
using ReportingPayloads.Worker;

namespace Grapecity.Enterprise.ReportingWorker.UserFunctions
{
    /// <summary>
    /// One block of source: report code or user functions, in C# or VB.
    /// </summary>
    public class SourceCode
    {
        public SourceCodeType Type { get; set; }

        public Language Language { get; set; }

        public string Code { get; set; }
    }

    /// <summary>
    /// A code class the report declares, created under InstanceName for its code to use.
    /// </summary>
    public class CodeClassInstance
    {
        public CodeClassInstance(string className, string instanceName)
        {
            ClassName = className;
            InstanceName = instanceName;
        }

        public string ClassName { get; }

        public string InstanceName { get; }
    }

    public class UserFunctions
    {
        public SourceCode[] SourceCodes { get; set; }

        public CodeClassInstance[] ClassInstances { get; set; }
    }

    public class UserFunctionsResult
    {
        public bool Succeeded { get; set; }

        public object Result { get; set; }

        public CompilationResult[] CompilationInfos { get; set; }
    }

    /// <summary>
    /// What report code sees as Report.
    /// </summary>
    public class ReportProxy : MarshalByRefObject
    {
    }

    public class UserFunctionsService : IUserFunctionsService
    {
        private readonly IConfiguration _configuration;
        private readonly IMemoryCache _cache;

        public UserFunctionsService(IConfiguration configuration, IMemoryCache cache)
        {
            _configuration = configuration;
            _cache = cache;
        }

        public UserFunctionsResult Build(UserFunctions userFunctions, IInstanceFactory instanceFactory, IAssemblyLoader assemblyLoader, Func<Parameters> parameters)
        {
            return new LoaderProxy(assemblyLoader, instanceFactory, _cache).Compile(userFunctions, _configuration);
        }
    }

    internal static class HashCalculator
    {
        public static byte[] ComputeMD5(byte[] data) => MD5.HashData(data);
    }

    /// <summary>
    /// Compiles C# or VB source to an assembly loaded through the given loader (Roslyn).
    /// </summary>
    internal static class CodeCompiler
    {
        public static bool TryCompile(Language language, string code, string[] references, IAssemblyLoader assemblyLoader,
            out Assembly assembly, out IEnumerable<CompilationResult> compilationErrors, bool debug)
        {
            var name = "UserCode_" + Guid.NewGuid().ToString("N");
            var trusted = ((string)AppContext.GetData("TRUSTED_PLATFORM_ASSEMBLIES"))?.Split(Path.PathSeparator) ?? Array.Empty<string>();
            var metadata = trusted.Concat(references).Distinct(StringComparer.OrdinalIgnoreCase)
                .Where(File.Exists).Select(r => MetadataReference.CreateFromFile(r)).ToList();
            var optimization = debug ? OptimizationLevel.Debug : OptimizationLevel.Release;
            Compilation compilation = language == Language.VB
                ? Microsoft.CodeAnalysis.VisualBasic.VisualBasicCompilation.Create(name,
                    new[] { Microsoft.CodeAnalysis.VisualBasic.VisualBasicSyntaxTree.ParseText(code) }, metadata,
                    new Microsoft.CodeAnalysis.VisualBasic.VisualBasicCompilationOptions(OutputKind.DynamicallyLinkedLibrary, optimizationLevel: optimization))
                : Microsoft.CodeAnalysis.CSharp.CSharpCompilation.Create(name,
                    new[] { Microsoft.CodeAnalysis.CSharp.CSharpSyntaxTree.ParseText(code) }, metadata,
                    new Microsoft.CodeAnalysis.CSharp.CSharpCompilationOptions(OutputKind.DynamicallyLinkedLibrary, optimizationLevel: optimization));
            using var stream = new MemoryStream();
            var emitted = compilation.Emit(stream);
            compilationErrors = emitted.Diagnostics.Where(d => d.Severity == DiagnosticSeverity.Error).Select(d => new CompilationResult
            {
                Severity = Severity.Error,
                Message = d.GetMessage(),
                LineNumber = d.Location.GetLineSpan().StartLinePosition.Line + 1,
                CharacterNumber = d.Location.GetLineSpan().StartLinePosition.Character + 1
            }).ToList();
            if (!emitted.Success)
            {
                assembly = null;
                return false;
            }
            stream.Position = 0;
            assembly = assemblyLoader.LoadFromStream(stream);
            return true;
        }
    }
}
