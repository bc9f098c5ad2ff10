/*
 * Builds resource validators and runs semantic model validation over a byte array.
 * ValidateImpl.ValidateModel wraps a user context provider in a resolver and registers that
 * resolver in a type-keyed service provider. It then asks ValidatorFactory for a semantic model
 * validator and validates the bytes through a MemoryStream. The factory accepts only the
 * SemanticModel and ActiveReport types, and both get a SemanticModelResourceValidator. The
 * resolver fetches the user context again on every call, so key lookups, connection string token
 * replacement and containment checks follow the provider's current context.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Xml.Schema;
using GrapeCity.Enterprise.Server.Semantic.Core;
using GrapeCity.Enterprise.Server.Semantic.Extensibility.Security;
using GrapeCity.Enterprise.Server.Semantic.RestApi.Servicing;
using GrapeCity.Enterprise.Server.Semantic.Validation;
using GrapeCity.Enterprise.Server.Semantic.Validation.Servicing;
using GrapeCity.Enterprise.Server.Semantic.Validation.Validators;
using GrapeCity.Enterprise.Storage.Facade;
using GrapeCity.DataModel.SemanticModeling.Definition;
using GrapeCity.Enterprise.Server.Semantic.Core.Servicing;

namespace GrapeCity.Enterprise.Server.Semantic.Validation
{
    [MigrationInfo("ARS 12.2 release", "ars9.sln", "RestApi", "IModelDraftStorage.cs")]
    public static class ValidatorFactory
    {
        /// <summary>
        /// Uses a provider whose GetService returns null for every type, so the validator is given
        /// no services.
        /// </summary>
        public static IResourceValidator CreateValidator(ResourceType resourceType, IStorageSession session = null)
        {
            return CreateValidator(resourceType, new ServiceProvider(), session);
        }

        public static IResourceValidator CreateValidator(ResourceType resourceType, IServiceProvider site,
            IStorageSession session = null)
        {
            // Only the site is checked here; a null session is passed on as is.
            if (site == null) throw new ArgumentNullException("site");
            return Create(resourceType, site, session);
        }

        private static IResourceValidator Create(ResourceType resourceType, IServiceProvider site, IStorageSession session)
        {
            // Undefined values, such as (ResourceType)999 cast from an int, are rejected here, so
            // they raise InvalidEnumArgumentException rather than NotSupportedException.
            if (!Enum.IsDefined(typeof(ResourceType), resourceType)) throw new InvalidEnumArgumentException("resourceType", (int)resourceType, typeof(ResourceType));

            switch (resourceType)
            {
                // Both resource types get the same validator type, which is given the site as its
                // source of services.
                case ResourceType.SemanticModel:
                case ResourceType.ActiveReport:
                    return new SemanticModelResourceValidator(site);

                // These listed types, and any other defined value, fall through to default and are
                // refused.
                case ResourceType.SemanticReport:
                case ResourceType.StrykerReport:
                case ResourceType.CodeBasedSectionReport:
                case ResourceType.Style:
                case ResourceType.Assembly:
                case ResourceType.StyleSheet:
                default:
                    throw new NotSupportedException(string.Format("Resource type {0} is not supported.", resourceType));
            }
        }

        /// <summary>
        /// Parses an XML schema from a string; with a null event handler, schema errors surface as
        /// exceptions.
        /// </summary>
        private static XmlSchema ReadSchema(string schemaString)
        {
            using (var reader = new StringReader(schemaString))
            {
                return XmlSchema.Read(reader, null);
            }
        }

        /// <summary>
        /// Empty provider: every service request yields null.
        /// </summary>
        private class ServiceProvider : IServiceProvider
        {
            public object GetService(Type serviceType)
            {
                return null;
            }
        }
    }
}
namespace GrapeCity.Enterprise.Server.Semantic.Validation {
    using System;
    using System.Collections.Generic;
    using System.IO;
    using GrapeCity.Enterprise.Server.Semantic.Extensibility.Security;
    using GrapeCity.Enterprise.Server.Semantic.RestApi.Servicing;
    using GrapeCity.Enterprise.Server.Semantic.Validation.Validators;
    using GrapeCity.Enterprise.Server.Semantic.Validation.Servicing;

    /// <summary>
    /// Validates semantic model bytes, handing its user keys resolver to each validator it creates.
    /// </summary>
    [MigrationInfo("ARS 12.2 release", "ars9.sln", "Validation", "ValidateImpl.cs")]
    public class ValidateImpl {
        private readonly IUserKeysResolver _userKeysResolver;

        /// <summary>
        /// Builds a new resolver and a new ValidateImpl on every call, so nothing is shared between
        /// calls.
        /// </summary>
        public static ValidationResult ValidateModel(byte[] data, IUserContextProvider userContextProvder) {
            var userKeyResolver = new UserKeyResolver(userContextProvder);
            var validation = new ValidateImpl(userKeyResolver);
            return validation.ValidateModel(data);
        }

        public ValidateImpl(IUserKeysResolver userKeysResolver) {
            this._userKeysResolver = userKeysResolver;
        }

        public ValidationResult ValidateModel(byte[] resource) {
            return Validate(ResourceType.SemanticModel, resource);
        }

        /// <summary>
        /// Validate passes no resources, so the provider ends up holding only the resolver.
        /// Add&lt;T&gt; keys it by IUserKeysResolver, the field's declared type, rather than by its
        /// runtime type.
        /// </summary>
        private IResourceValidator CreateValidator(ResourceType resourceType, params object[] resources) {
            var resourceProvider = new ResourceProvider(resources);
            resourceProvider.Add(_userKeysResolver);
            var storageSession = (IStorageSession)null;
            return ValidatorFactory.CreateValidator(resourceType, resourceProvider, storageSession);
        }

        private ValidationResult Validate(ResourceType resourceType, byte[] resource) {
            var validator = CreateValidator(resourceType);
            // The MemoryStream wraps the caller's array without copying it; a null array makes its
            // constructor throw ArgumentNullException before validation starts.
            using (var stream = new MemoryStream(resource)) {
                return validator.Validate(stream);
            }
        }

        /// <summary>
        /// Answers GetService only by an exact match on the stored type key.
        /// </summary>
        public class ResourceProvider : IServiceProvider {
            private readonly IDictionary<Type, object> _resources;

            public ResourceProvider(params object[] resources) {
                // Null entries are dropped and each remaining object is keyed by its concrete
                // runtime type, so a lookup by an interface finds nothing unless that interface
                // was registered through Add. Two objects of the same type make ToDictionary throw
                // ArgumentException.
                _resources = resources.Where(x => x != null).ToDictionary(x => x.GetType(), x => x);
            }

            public object GetService(Type serviceType) {
                object result;
                // An unknown type leaves result at null, and null is returned instead of throwing.
                _resources.TryGetValue(serviceType, out result);
                return result;
            }

            internal void Add<T>(T obj) where T : class {
                // Dictionary.Add throws if type T is already registered, either by the constructor
                // or by an earlier Add.
                _resources.Add(typeof(T), obj);
            }
        }

        /// <summary>
        /// Returns a new context on each call, holding a single-valued Name entry.
        /// </summary>
        public sealed class FakeUserContextProvider : IUserContextProvider {
            public UserContext GetUserContext() {
                var userContext = new UserContextImpl();
                userContext.SetValue("Name", "Administrator");
                return userContext;
            }

        }

        [MigrationInfo("ARS 12.2 release", "ars9.sln", "Core", "UserContextImpl.cs")]
        public sealed class UserContextImpl : UserContext { 
            /// <summary>
            /// Single and multi-valued entries live in separate maps, so one key can exist in both
            /// and then appears twice in Keys.
            /// </summary>
            private readonly Dictionary<string, string> _singleValues = new Dictionary<string, string>();
            private readonly Dictionary<string, string[]> _multiValues = new Dictionary<string, string[]>();

            public override string[] Keys {
                get {
                    return _singleValues.Keys.Concat(_multiValues.Keys).ToArray();
                }
            }

            public override string GetValue(string key) {
                // An empty key is rejected with ArgumentNullException, just like a null key. A key
                // stored only as a multi-value returns null here.
                if (string.IsNullOrEmpty(key)) throw new ArgumentNullException("key");

                string value;
                return _singleValues.TryGetValue(key, out value) ? value : null;
            }

            public override string[] GetValues(string key) {
                if (string.IsNullOrEmpty(key)) throw new ArgumentNullException("key");

                string[] values;
                return _multiValues.TryGetValue(key, out values) ? values : null;
            }

            public void SetValue(string key, string value) {
                if (string.IsNullOrEmpty(key)) throw new ArgumentNullException("key");
                if (value == null) throw new ArgumentNullException("value");

                // Removing and then adding replaces any earlier value. Keys are case-sensitive,
                // since the dictionary uses the default comparer.
                if (_singleValues.ContainsKey(key)) {
                    _singleValues.Remove(key);
                }
                _singleValues.Add(key, value);
            }

            public void SetValues(string key, string[] values) {
                if (string.IsNullOrEmpty(key)) throw new ArgumentNullException("key");
                if (values == null) throw new ArgumentNullException("values");

                if (_multiValues.ContainsKey(key)) {
                    _multiValues.Remove(key);
                }
                _multiValues.Add(key, values);
            }
        }

        /// <summary>
        /// Resolves user-context data by asking the provider for a fresh context on each call.
        /// </summary>
        private class UserKeyResolver : IUserKeysResolver {
            private readonly IUserContextProvider _getUserContext;
            private readonly IEvaluationService _evaluationService;

            public UserKeyResolver(IUserContextProvider getUserContext) {
                _getUserContext = getUserContext;
                // The evaluation service is built on the same provider, so expressions see the
                // same user context.
                _evaluationService = new EvaluationService(_getUserContext);
            }

            public IEnumerable<string> GetUserContextKeys() {
                var userContext = _getUserContext.GetUserContext();
                // A null context yields null rather than an empty sequence; Contains and IsEmpty
                // both rely on that.
                return userContext != null ? userContext.Keys : null;
            }

            public string ConvertConnectionString(string connection) {
                var userContext = _getUserContext.GetUserContext();
                if (userContext != null) {
                    // Passes the prefix and the context's single-value lookup to TokenReplacer; a
                    // null context returns the connection string unchanged.
                    return TokenReplacer.ReplaceTokens(connection, "UserContext.", userContext.GetValue);
                } else {
                    return connection;
                }
            }
            public object ConvertUserExpression(GrapeCity.DataModel.SemanticModeling.Definition.Expression expression) {
                // Passes null as the evaluation service's second argument.
                return _evaluationService.Evaluate(expression, null);
            }

            public bool Contains(string key) {
                var keys = GetUserContextKeys();
                // Matching ignores case, unlike UserContextImpl's own lookups, so "name" matches a
                // key "Name".
                return keys != null && keys.Any(x => string.Equals(x, key, StringComparison.OrdinalIgnoreCase));
            }

            public bool IsEmpty {
                get {
                    var keys = GetUserContextKeys();
                    // Only a null context counts as empty; a context with zero keys returns false
                    // here.
                    return keys == null;
                }
            }
        }
    }
}
