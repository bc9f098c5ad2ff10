/*
 * Fetches a resolver's IQueryContext from its UserContext dictionary.
 */
using GraphQL;
using GraphQL.Execution;
using System.Collections.Generic;

namespace Grapecity.Enterprise.Server.GraphQL
{
    public static class ResolveFieldContextExtension
    {

        public static IQueryContext GetQueryContext(this IResolveFieldContext context)
        {
            // Yields null if UserContext is not a dictionary or the stored value is not an
            // IQueryContext; a missing "QueryContext" key makes the indexer throw.
            return (context.UserContext as IDictionary<string, object>)?["QueryContext"] as IQueryContext;
        }
    }
}
