/*
 * Registers a singleton GraphQL metric provider whose on/off state comes from the "GraphQL:Metric"
 * setting, read once when the provider is built. When enabled, the provider adds field
 * instrumentation middleware and enriches results with Apollo tracing; when disabled, both of its
 * apply methods do nothing.
 */
using GraphQL.Instrumentation;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using System;

namespace Grapecity.Enterprise.Server.Services
{
    internal static class ServiceCollectionExtensions
    {
        public static IServiceCollection AddGraphQLMetricProvider(this IServiceCollection services)
            => services.AddSingleton<IGraphQLMetricProvider, GraphQLMetricProvider>();

        private sealed class GraphQLMetricProvider : IGraphQLMetricProvider
        {
            private const bool DEFAULT_ENABLED = false;
            private Action<IFieldMiddlewareBuilder>? _applyMetricMiddleware;
            private Action<global::GraphQL.ExecutionResult>? _enrichExecutionResult;

            public GraphQLMetricProvider(IConfiguration configuration)
            {
                string enabledString = configuration["GraphQL:Metric"];
                // Enabled only when the value parses as true; bool.TryParse ignores case, so
                // "True" enables it, while a missing value, "1" or "yes" leaves it off.
                Enabled = !string.IsNullOrEmpty(enabledString)
                    && bool.TryParse(enabledString, out bool customEnabled)
                    && customEnabled;

                if (Enabled)
                {
                    _applyMetricMiddleware = (builder) => builder.Use(new InstrumentFieldsMiddleware());
                    _enrichExecutionResult = (result) => result.EnrichWithApolloTracing(DateTime.UtcNow);
                }
            }

            public bool Enabled { get; }

            /// <summary>
            /// The null-conditional invoke makes this a no-op when metrics are off.
            /// </summary>
            public void ApplyMetricMiddleware(IFieldMiddlewareBuilder middlewareBuilder)
                => _applyMetricMiddleware?.Invoke(middlewareBuilder);

            public void EnrichExecutionResult(global::GraphQL.ExecutionResult executionResult)
                => _enrichExecutionResult?.Invoke(executionResult);
        }
    }
}
