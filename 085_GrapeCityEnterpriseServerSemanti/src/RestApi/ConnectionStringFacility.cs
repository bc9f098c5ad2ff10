/*
 * Temporarily replaces "UserContext." tokens in a data source view's connection strings with
 * values from the current user's context. ProcessConnectionStringTokens captures each data
 * source's unresolved string, replaces tokens in place and returns a disposable state. Disposing
 * that state writes the captured strings back, so the resolved values live only inside a using
 * block such as the one in OpenConnection.
 */
using System;
using System.Linq;
using GrapeCity.DataModel.SemanticModeling.Definition;
using GrapeCity.Enterprise.Server.Semantic.Core;
using GrapeCity.Enterprise.Server.Semantic.Migration;
using GrapeCity.Enterprise.Server.Semantic.RestApi.Servicing;
using DataSource = GrapeCity.DataModel.SemanticModeling.Definition.DataSource;

namespace GrapeCity.Enterprise.Server.Semantic.RestApi
{
        [MigrationInfo("ARS 12.2 release", @"ars9.sln", "RestApi", "ConnectionStringFacility.cs")]
        internal static class ConnectionStringFacility
        {
            public static IDataSourceViewState ProcessConnectionStringTokens(this DataSourceView dataSourceView, IUserContextProvider userContextProvider)
            {
            if (dataSourceView == null) throw new ArgumentNullException("dataSourceView");

                // Captured before any replacement; Dispose restores by index, so the data sources
                // must keep the same order and count until the state is disposed.
                string[] originalConnectionStrings = dataSourceView.DataSources.Select(x => x.UnresolvedConnectionString)
                                                                               .ToArray();

                foreach (DataSource dataSource in dataSourceView.DataSources)
                {
                    dataSource.ConnectionString = ReplaceTokens(dataSource.ConnectionString, userContextProvider);
                }

                IDataSourceViewState dataSourceViewState = new DataSourceViewState(dataSourceView, originalConnectionStrings);

                return dataSourceViewState;
            }

            internal interface IDataSourceViewState : IDisposable
            {
                DataSourceView DataSourceView { get; set; }
            }

            private sealed class DataSourceViewState : IDataSourceViewState
            {
                readonly string[] _connectionStrings;
                bool _disposed;

                public DataSourceViewState(DataSourceView dataSourceView, string[] connectionStrings)
                {
                    this.DataSourceView = dataSourceView;
                    _connectionStrings = connectionStrings;
                }

                public DataSourceView DataSourceView { get; set; }

                /// <summary>
                /// The _disposed flag makes a second Dispose a no-op, so the strings are restored
                /// once.
                /// </summary>
                public void Dispose()
                {
                    if (!_disposed)
                    {
                        for (int i = 0; i < _connectionStrings.Length; ++i)
                        {
                            DataSourceView.DataSources[i].ConnectionString = _connectionStrings[i];
                        }

                        _disposed = true;
                    }
                }
            }

            /// <summary>
            /// Returns the input unchanged when there is no provider or the provider yields no user
            /// context; otherwise TokenReplacer resolves tokens with that prefix through the
            /// context's GetValue.
            /// </summary>
            public static string ReplaceTokens(string connectionString, IUserContextProvider userContextProvider)
            {
                if (userContextProvider is null)
                    return connectionString;
                // Fetched on each call, so every string uses whatever context the provider returns
                // at that moment.
                var userContext = userContextProvider.GetUserContext();
                if (userContext is not null)
                {
                    var returned = TokenReplacer.ReplaceTokens(connectionString, "UserContext.", key => userContext.GetValue(key));
                    return returned;
                }
                return connectionString;
            }
        }
}
