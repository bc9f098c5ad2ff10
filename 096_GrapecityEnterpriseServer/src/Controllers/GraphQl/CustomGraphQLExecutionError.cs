/*
 * Extends the GraphQL library's ExecutionError with an integer Code and a Context dictionary of
 * extra data. Every constructor leaves Context non-null. The message-only and inner-exception
 * forms create an empty dictionary whose keys ignore case, and leave Code at 0.
 */
using System.Collections.Generic;
using GraphQL;

namespace Grapecity.Enterprise.Server.Controllers.GraphQl
{
    public class CustomGraphQLExecutionError:ExecutionError
    {
        public CustomGraphQLExecutionError(string message) : base(message)
        {
            Context = new Dictionary<string, object>(System.StringComparer.OrdinalIgnoreCase);
        }

        public CustomGraphQLExecutionError(string message, System.Exception innerException) : base(message, innerException)
        {
            Context = new Dictionary<string, object>(System.StringComparer.OrdinalIgnoreCase);
        }

        public CustomGraphQLExecutionError(int code, string message, IDictionary<string, object> context = null) : base(
            message)
        {
            Code = code;
            // A caller-supplied dictionary is stored as given and keeps its own key comparer. Only
            // the fallback ignores case.
            Context = context ?? new Dictionary<string, object>(System.StringComparer.OrdinalIgnoreCase);
        }

        public int Code { get; set; }
        public IDictionary<string, object> Context { get; set; }

    }
}
