/*
 * Builds the ActiveReports configuration that one report run needs: data-tree settings that pass
 * the caller's bearer header as credentials to three named data providers, and the custom context
 * a report script can reach. The context holds a user context, filled with the claims whose types
 * the allowed-claims setting lists plus the report's language resource ids. It also holds a lazily
 * built code entry that compiles the report's code-behind, any extra sources and the report's
 * classes. An ActiveReports proxy instance named "Report" is always added to those classes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using GrapeCity.ActiveReports.Core.Scripting;
using GrapeCity.ActiveReports.Expressions.Remote.GlobalDataTypes;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.BI.Data.DataProviders;
using Grapecity.Enterprise.ReportingWorker.Controllers;
using Grapecity.Enterprise.ReportingWorker.UserFunctions;
using Grapecity.Enterprise.WorkerApp;
using Microsoft.AspNetCore.Http;
using ReportingPayloads.Worker;

namespace Grapecity.Enterprise.ReportingWorker
{
    internal static class ArConfig
    {
        /// <summary>
        /// Provider names are matched ignoring case, so "belrovan_dataset" counts the same as the
        /// upper-case name.
        /// </summary>
        private static readonly StringComparer PropertyNameComparer = StringComparer.OrdinalIgnoreCase;

        private const string languageFilesPrefixCustomPropertyName = "BELROVAN_Internationalization_LanguageResourceFiles";

        public static DataTreeBuilderConfig CreateDataTreeConfig(IHttpContextAccessor httpContextAccessor, IBackendServer server)
        {
            var httpContext = httpContextAccessor.HttpContext;
            // Takes the first Authorization header value beginning with "Bearer ", or null when
            // there is none or no current request.
            string authHeader = httpContext?.Request.Headers["Authorization"].FirstOrDefault(h => h.StartsWith("Bearer "));
            return CreateDataTreeConfig(authHeader, server);
        }

        public static DataTreeBuilderConfig CreateDataTreeConfig(string authHeader, IBackendServer server)
        {
            return new DataTreeBuilderConfig
            {
                DataProviders = new BelrovanDataProvidersFactory(server),
                ResolveCredentials = (dataSource, reportName) =>
                {
                    // Only the three listed providers receive the bearer header.
                    if (!PropertyNameComparer.Equals(dataSource.ConnectionProperties.DataProvider, "BELROVAN_DATASOURCE")
                        && !PropertyNameComparer.Equals(dataSource.ConnectionProperties.DataProvider, "BELROVAN_DATASET")
                        && !PropertyNameComparer.Equals(dataSource.ConnectionProperties.DataProvider, "BELROVAN_SEMANTIC"))
                    {
                        // Every other provider gets an empty login and password.
                        return new LoginPasswordCredentials("", "");
                    }

                    // NOTE: for backwards compat the credentials
                    // must be in the Username field
                    return new LoginPasswordCredentials(authHeader ?? "", "");
                },
                PrefetchData = true
            };
        }

        public static IReadOnlyDictionary<string, Func<CustomContextArgs, object>> PopulateCustomContext(
            IUserFunctionsService userFunctionsService,
            string allowedClaimsSettting,
            ClaimsPrincipal user,
            IAssemblyLoader assemblyLoader,
            IBackendServer server,
            Report report,
            SourceCode[] sourceCodes = null)
        {
            // A null principal gives null claims, which the overload below treats as having no
            // claims.
            var claims = user?.Claims;
            return PopulateCustomContext(userFunctionsService, allowedClaimsSettting, claims, assemblyLoader, server, report, sourceCodes);
        }

        public static IReadOnlyDictionary<string, Func<CustomContextArgs, object>> PopulateCustomContext(IUserFunctionsService userFunctionsService, string allowedClaimsSettting, IEnumerable<Claim> claims, IAssemblyLoader assemblyLoader, IBackendServer server, Report report, SourceCode[] sourceCodes = null)
        {
            var allowedClaims = ParseAllowedClaims(allowedClaimsSettting);
            var languageResourceIds = GetLanguageResourceIds(report);
            var context = new UserContext(server, languageResourceIds);
            // Only claim types in the allowed set are kept, and each type's values are gathered.
            // The set ignores case, but grouping does not, so "Role" and "role" become separate
            // keys.
            var claimGroups = (claims ?? Array.Empty<Claim>())
                .Where(claim => allowedClaims.Contains(claim.Type))
                .GroupBy(claim => claim.Type)
                .Select(g => (g, values: g.Where(gc => gc != null).Select(gc => gc.Value)))
                .Where(a => a.values.Any())
                .Select(a => (a.g.Key, a.values.ToArray()));

            foreach (var (key, values) in claimGroups)
                context.Add(key, values.Length == 1 ? values[0] : values);

            return new Dictionary<string, Func<CustomContextArgs, object>>
            {
                ["UserContext"] = _ => context,
                ["Code"] = args => {
                    // With no code-behind, no classes and a null source array, there is nothing to
                    // build, so the entry yields null. An empty but non-null array still goes on
                    // to a build.
                    if ((string.IsNullOrEmpty(args.Report.Code) && args.Report.Classes.Count == 0) && sourceCodes == null)
                        return null;
                    // Whitespace-only code is replaced with an empty string, so a report-code
                    // source is always present.
                    string codeBehind = !string.IsNullOrWhiteSpace(args.Report.Code) ? args.Report.Code : string.Empty;
                    var arCodeSources = new SourceCode[] { new SourceCode { Type = SourceCodeType.ReportCode, Language = Language.C_Sharp, Code = codeBehind } };
                    // The report's own code comes first, followed by any extra sources.
                    var allCodeSources = sourceCodes != null && sourceCodes.Length > 0 ? arCodeSources.Concat(sourceCodes).ToArray() : arCodeSources;
                    var codeClassInstances = args.Report.Classes.Select(t => new CodeClassInstance(t.ClassName, t.InstanceName)).ToArray();

                    return GetUserFunctions(userFunctionsService, allCodeSources, codeClassInstances, args.Parameters, assemblyLoader).Result;
                }
            };
        }

        private static string[] GetLanguageResourceIds(Report report)
        {
            // The property name is compared exactly, with case, unlike the provider names above. A
            // missing property gives null.
            string languageFilesPrefixValue = report.CustomProperties
                .FirstOrDefault(cp => string.Equals(cp.Name, languageFilesPrefixCustomPropertyName))
                ?.Value.ToString();

            // Splits on commas without trimming, so "a, b" yields "a" and " b". An empty or
            // missing value gives no ids.
            return !string.IsNullOrEmpty(languageFilesPrefixValue) ? languageFilesPrefixValue.Split(',') : new string[0];
        }

        private static UserFunctionsResult GetUserFunctions(IUserFunctionsService userFunctionsService, SourceCode[] sourceCodes, CodeClassInstance[] classInstances, Parameters parameters, IAssemblyLoader assemblyLoader)
        {
            // The parameters are handed to the build as a factory, so they are only read when the
            // build asks for them.
            var lazyParameters = new Lazy<Parameters>(() => parameters);
            
            var userFunctions = new UserFunctions.UserFunctions
            {
                SourceCodes = sourceCodes,
                ClassInstances = classInstances.Concat(new[] { new CodeClassInstance(typeof(ReportProxy).AssemblyQualifiedName, "Report") }).ToArray(),
            };

            return userFunctionsService.Build(userFunctions, null, assemblyLoader, () => lazyParameters.Value);
        }

        private static HashSet<string> ParseAllowedClaims(string allowedClaims)
        {
            if (string.IsNullOrEmpty(allowedClaims))
            {
                // when this config is not specified send _no_ claims at all
                return new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            }

            // Commas separate entries, and each entry is trimmed. For example, "email, role/name"
            // allows email and role/name. A claim type containing dots or slashes is matched whole.
            var normalized = allowedClaims.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(ac => ac.Trim());

            // Case is ignored, so a setting of "Email" allows a claim whose type is "email".
            return new HashSet<string>(normalized, StringComparer.OrdinalIgnoreCase);
        }
    }
}
