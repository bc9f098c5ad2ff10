/*
 * Supplies the semantic data provider with the services it requests while running against one
 * storage session and one user's context. The constructor captures the session's logger factory
 * and builds a single query-builder option from configuration. Get<T> then answers by type: it
 * hands out those two shared objects and creates a fresh model resolver, command observer or
 * user-context wrapper on each request.
 */
using GrapeCity.DataModel.SemanticModeling.Extensibility;
using GrapeCity.DataModel.SemanticProvider.Extensibility;
using GrapeCity.Enterprise.Storage.Facade;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using SemanticModelDataProvider.ModelDataProvider;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.Enterprise.Server.Semantic.Execution
{
    /// <summary>
    /// Implementation of semantic service provider used for semantic data source connection.
    /// </summary>
    internal class SemanticDataSourceConnectionContext : IDataSourceConnectionContext, GrapeCity.DataModel.SemanticModeling.Extensibility.IServiceProvider
    {
        private const string _configurationPath = "data:semanticModeling:alwaysDiscourageDistinct";
        private readonly IStorageSession _session;
        private readonly IDictionary<string, string[]> _userContext;
        private readonly ILoggerFactory _loggerFactory;
        private readonly ISemanticQueryBuilderOption _semanticQueryBuilderOption;

        public SemanticDataSourceConnectionContext(IStorageSession session, IDictionary<string, string[]> userContext)
        {
            _session = session;
            _userContext = userContext;
            _loggerFactory = session.Services.GetService<ILoggerFactory>();

            // A missing configuration service or key yields null, and bool.TryParse then leaves
            // the flag false. "True" and "false" parse as expected, while "1" or "yes" also give
            // false.
            var option = session.Services.GetService<IConfiguration>()?[_configurationPath];
            bool.TryParse(option, out var alwaysDiscourageDistinct);
            _semanticQueryBuilderOption = new SemanticQueryBuilderOption(alwaysDiscourageDistinct);
        }

        #region IServiceProvider implementation

        public T Get<T>() where T : class
        {
            // The checks run in this order and the first type that T derives from wins. Any T not
            // covered returns null rather than throwing.
            if (typeof(ISemanticModelResolver).IsAssignableFrom(typeof(T)))
            {
                // The resolver gets a flattened copy holding only the first value per key. For
                // example, {"region": ["EU","US"]} becomes {"region": "EU"}, and an empty array
                // gives null. A null user context is passed on as null.
                return new DocumentSemanticModelResolver(_session, _userContext?.ToDictionary(p => p.Key, p => p.Value.FirstOrDefault())) as T;
            }

            if (typeof(ICommandProcessingObserver).IsAssignableFrom(typeof(T)))
            {
                return new CommandProcessingObserver() as T;
            }

            if (typeof(IUserContext).IsAssignableFrom(typeof(T)))
            {
                return new SemanticDataUserContext(_userContext) as T;
            }

            if (typeof(ISemanticQueryBuilderOption).IsAssignableFrom(typeof(T)))
            {
                return _semanticQueryBuilderOption as T;
            }

            if (typeof(ILoggerFactory).IsAssignableFrom(typeof(T)))
            {
                return _loggerFactory as T;
            }

            return null;
        }

        #endregion IServiceProvider implementation

        private class SemanticDataUserContext : IUserContext
        {
            private readonly IDictionary<string, string[]> _userContext;

            public SemanticDataUserContext(IDictionary<string, string[]> userContext)
            {
                _userContext = userContext;
            }

            public string GetValue(string key)
            {
                if (_userContext.TryGetValue(key, out var values))
                {
                    // Multiple values are joined with commas, so ["EU","US"] gives "EU,US". An
                    // unknown key throws KeyNotFoundException instead of returning null.
                    return string.Join(",", values);
                }
                throw new KeyNotFoundException("Custom property '" + key + "' does not exist.");
            }

            public string[] GetValues(string key)
            {
                if (_userContext.TryGetValue(key, out var values))
                {
                    return values;
                }
                throw new KeyNotFoundException("Custom property '" + key + "' does not exist.");
            }
        }
    }
}
