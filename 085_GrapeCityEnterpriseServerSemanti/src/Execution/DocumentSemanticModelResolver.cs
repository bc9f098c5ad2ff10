/*
 * Loads semantic model content from stored document attachments and fills placeholders in a data
 * source's connection string from a key-value user context. Resolve turns a connection string into
 * an attachment stream through the storage session. UpdateDataSource rewrites ConnectionString in
 * place, first replacing @{key} tokens from the user context and then #{key} tokens from tenant
 * entries of that same dictionary.
 */
using System.IO;
using System.Text.RegularExpressions;
using Grapecity.Enterprise.Server.Storage;
using GrapeCity.DataModel.SemanticModeling.Definition;
using GrapeCity.DataModel.SemanticProvider.Extensibility;

namespace GrapeCity.Enterprise.Server.Semantic.Execution
{
    internal class DocumentSemanticModelResolver : ISemanticModelResolver
    {
        /// <summary>
        /// Matches @{key} only when the @ is not itself preceded by @, so in @@{x} nothing matches;
        /// the lazy group ends the key at the first closing brace.
        /// </summary>
        private const string _userContextPattern = @"(?<!@)@\{(.+?)\}";
        private const string _multiTenantPattern = @"(?<!#)#\{(.+?)\}";
        /// <summary>
        /// Tenant tokens are looked up under this prefix plus the key, so #{region} reads the entry
        /// tenant$region.
        /// </summary>
        private const string _tenantClaimPrefix = "tenant$";

        static readonly Regex _userContextRegex = new Regex(_userContextPattern, RegexOptions.Compiled | RegexOptions.IgnoreCase);
        static readonly Regex _multiTenantRegex = new Regex(_multiTenantPattern, RegexOptions.Compiled | RegexOptions.IgnoreCase);

        private readonly GrapeCity.Enterprise.Storage.Facade.IStorageSession _session;
        private readonly System.Collections.Generic.IDictionary<string, string> _userContext;

        public DocumentSemanticModelResolver(GrapeCity.Enterprise.Storage.Facade.IStorageSession session, System.Collections.Generic.IDictionary<string, string> userContext)
        {
            _session = session;
            _userContext = userContext;
        }

        #region ISemanticModelResolver members

        public ISemanticModelResolver Fallback => null;

        public Stream Resolve(string connectionString)
        {
            // Everything after the first nine characters is taken as the document id.
            string documentId = connectionString.Substring(9);

            return _session.GetAttachmentContentById<Document>(documentId);
        }

        public void UpdateDataSource(DataSource dataSource, ISemanticModelResolverContext context)
        {
            if (_userContextRegex.IsMatch(dataSource.ConnectionString))
            {
                // For Server=@{host} with host mapped to db1, the result is Server=db1.
                dataSource.ConnectionString = _userContextRegex.Replace(dataSource.ConnectionString, match =>
                {
                    GroupCollection groups = match.Groups;
                    string key = groups[1].Value ?? "";

                    if (_userContext == null || !_userContext.ContainsKey(key))
                    {
                        // A missing key, or a null dictionary, aborts the whole replacement with
                        // ArgumentException; ConnectionString stays as it was, because it is
                        // assigned only after Replace returns.
                        throw new System.ArgumentException("Can not fill user context '" + key + "' for connection string.", key);
                    }
                    return _userContext[key];
                });
            }

            // Runs after user-context substitution, so a #{...} token introduced by a user-context
            // value is replaced here too.
            if (_multiTenantRegex.IsMatch(dataSource.ConnectionString))
            {
                dataSource.ConnectionString = _multiTenantRegex.Replace(dataSource.ConnectionString, match =>
                {
                    GroupCollection groups = match.Groups;
                    string key = groups[1].Value ?? "";

                    string value;
                    if (_userContext == null || !_userContext.TryGetValue(_tenantClaimPrefix + key, out value))
                    {
                        throw new System.ArgumentException("Can not fill tenant context '" + key + "' for connection string.", key);
                    }
                    return value;
                });
            }
        }
        #endregion
    }
}
