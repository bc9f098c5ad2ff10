/*
 * Exposes a GraphQL endpoint at api/graphql. GET takes the query text from the query string, POST
 * takes a JSON body with query and variables, and both hand their injected services to Execute.
 * Execute builds execution options around a per-request QueryContext that carries the storage
 * session, user, HTTP context and logger, then runs the executer. It answers either with a JSON
 * error object or by serializing the execution result straight into the response body.
 */
using Grapecity.Enterprise.Server.Services;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;

namespace Grapecity.Enterprise.Server.Controllers.GraphQl
{
	/// <summary>
	/// Request body shape for POST; GET fills only Query, so GET requests never carry variables.
	/// </summary>
	public class GraphQlQuery
    {
        public string Query { get; set; }
        public IDictionary<string, object> Variables { get; set; }
    }

    /// <summary>
    /// Error reply shape; both places in Execute that build it leave data null, so errors never
    /// come back alongside partial data.
    /// </summary>
    public class GraphQlResult
    {
        public object data = null;
        public global::GraphQL.ExecutionErrors errors = null;
    }

    [Route("api/graphql")]
    public class GraphQlController : BaseController<GraphQlController>
    {
        [Microsoft.AspNetCore.Mvc.HttpGet]
        [ProducesResponseType(typeof(GraphQlResult), 200)]
        public async Task<ActionResult> Get(
            [FromServices] GrapeCity.Enterprise.Storage.Facade.IStorageSession storageSession,
            [FromServices] IServiceProvider serviceProvider,
            [FromServices] GraphQlDocumentSchema schema,
            [FromServices] global::GraphQL.DataLoader.DataLoaderDocumentListener listener,
            [FromServices] global::GraphQL.IGraphQLSerializer docWriter,
            [FromServices] global::GraphQL.IDocumentExecuter executor,            
            [FromServices] IGraphQLMetricProvider metric,
            string query
            )
        {
            // Set only on GET, these headers stop browsers and proxies from reusing a cached
            // answer; an Expires value that is not a valid date counts as already expired.
            this.Response.Headers.Add("Cache-Control", "no-cache, no-store");
            this.Response.Headers.Add("Expires", "-1");
            var result = await this.Execute(storageSession,
                serviceProvider,
                schema,
                new GraphQlQuery() { Query = query },
                listener,
                docWriter,
                executor,
                metric);
            return result;
        }

        [HttpPost]
        [ProducesResponseType(typeof(GraphQlResult), 200)]
        public async Task<ActionResult> Post(
            [FromServices] GrapeCity.Enterprise.Storage.Facade.IStorageSession storageSession,
            [FromServices] IServiceProvider serviceProvider,
            [FromServices] GraphQlDocumentSchema schema,
            [FromServices] global::GraphQL.DataLoader.DataLoaderDocumentListener listener,
            [FromServices] global::GraphQL.IGraphQLSerializer docWriter,
            [FromServices] global::GraphQL.IDocumentExecuter executor,
            [FromServices] IGraphQLMetricProvider metric,
            [FromBody] GraphQlQuery query)
        {
            var result = await this.Execute(storageSession,
                serviceProvider,
                schema,
                query,
                listener,
                docWriter,
                executor,
                metric);
            return result;
        }




        private async Task<ActionResult> Execute(
            GrapeCity.Enterprise.Storage.Facade.IStorageSession storageSession, 
            IServiceProvider serviceProvider, 
            GraphQlDocumentSchema schema, 
            GraphQlQuery query, 
            global::GraphQL.DataLoader.DataLoaderDocumentListener listener,
            global::GraphQL.IGraphQLSerializer docWriter,
            global::GraphQL.IDocumentExecuter executor,
            IGraphQLMetricProvider metric)
        {
            // Set first so that both the Json replies and the raw serializer output below go out
            // as JSON.
            this.Response.ContentType = "application/json";
            // A null query, such as from a POST with no body, gets an ordinary result carrying one
            // error instead of an exception.
            if (query == null) {
                Logger.LogError("graphql query is null.");
                global::GraphQL.ExecutionErrors errors = new global::GraphQL.ExecutionErrors();
                errors.Add(new global::GraphQL.ExecutionError("graphql query is null, please check request body."));
                return Json(new GraphQlResult() { data = null, errors = errors });
            }

            // Variables stay null when none were sent, so the executer gets no inputs rather than
            // an empty set.
            var inputs = query.Variables == null ? null : new global::GraphQL.Inputs(query.Variables);
            var opt = new global::GraphQL.ExecutionOptions();
            {
                var queryContext = new QueryContext(serviceProvider, storageSession, this.User, this.HttpContext, Logger);

                opt.Schema = schema;
                opt.Query = query.Query;
                // Stored under "QueryContext" so that resolvers can reach this request's services,
                // user, session and logger.
                opt.UserContext.Add("QueryContext", queryContext);
                opt.Variables = inputs;
                // The data loader listener lets batched loaders run as the executer works through
                // the document.
                opt.Listeners.Add(listener);
                opt.EnableMetrics = metric.Enabled;
            }
            var exexcuteResult = await executor.ExecuteAsync(opt).ConfigureAwait(false);

            // Any error, even one returned together with data, leads to an error-only reply: each
            // error is logged, and metrics and the serializer are skipped.
            if (exexcuteResult.Errors?.Count > 0)
            {
                foreach (var error in exexcuteResult.Errors)
                {
                    Logger.Error(error, "graphql has error: {@ExecutionError}", error);
                }
                var queryResult = new GraphQlResult() { data = null, errors = exexcuteResult.Errors };
                return Json(queryResult);
            }
            // Metrics are attached only on success; the serializer then writes the whole result
            // itself, so EmptyResult keeps MVC from writing anything more.
            metric.EnrichExecutionResult(exexcuteResult);
            await docWriter.WriteAsync(Response.Body, exexcuteResult);
            return new EmptyResult();
        }
    }
}
