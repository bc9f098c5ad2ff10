/*
 * Contract for optional GraphQL metrics: an Enabled switch, field middleware setup and enrichment
 * of an execution result.
 */
using GraphQL.Instrumentation;

namespace Grapecity.Enterprise.Server.Services
{
    public interface IGraphQLMetricProvider
    {
        bool Enabled { get; }
        void ApplyMetricMiddleware(IFieldMiddlewareBuilder middlewareBuilder);
        void EnrichExecutionResult(global::GraphQL.ExecutionResult executionResult);
    }    
}
