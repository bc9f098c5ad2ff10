/*
 * Wraps every field resolution: it awaits the next delegate and passes its value through
 * unchanged, and when a resolver throws, it logs the exception with the logger held by the
 * request's QueryContext.
 */
using System.Web;
using Grapecity.Enterprise.Server.GraphQL;
using GraphQL;
using GraphQL.DataLoader;
using GraphQL.Execution;
using GraphQL.Instrumentation;
using GraphQL.Types;
using GrapeCity.Enterprise.Storage.Facade;
using GrapeCity.Enterprise.Storage.Extension;
using Microsoft.Extensions.Logging;
using Serilog;

namespace Grapecity.Enterprise.Server.Controllers.GraphQl
{
    /// <summary>
    /// Logs exceptions thrown by field resolvers and rethrows them.
    /// </summary>
    class ErrorHandlingFieldsMiddleware : IFieldMiddleware
    {
        public async ValueTask<object> ResolveAsync(IResolveFieldContext context, FieldMiddlewareDelegate next)
        {
            try
            {
                return await next(context);
            }
            catch (Exception ex)
            {
                var queryContext = context.GetQueryContext() as QueryContext;
                queryContext.Logger.LogError(ex, "graphql has a unhandled exception: {@Exception}", ex);
                
                // A bare throw keeps the original stack trace and leaves any further handling of
                // the exception to the caller.
                throw;
            }
        }
    }
}
