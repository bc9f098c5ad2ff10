using Microsoft.AspNetCore.Mvc;
using System.Collections.Generic;
using System.Linq;

namespace Grapecity.Enterprise.Server.Dataset.Utils
{
    /// <summary>
    /// Error Result.
    /// </summary>
    public class ErrorResult : JsonResult
    {
        /// <summary>
        /// Create new instance of error result.
        /// </summary>
        /// <param name="error">The error content.</param>
        public ErrorResult(DatasetPluginError error)
            : base(new ObjectWithCamelCase<DatasetPluginError>(error))
        {
        }

        /// <summary>
        /// Create new instance of error result.
        /// </summary>
        /// <param name="code">Error code.</param>
        /// <param name="message">Error message.</param>
        /// <param name="context">Error context.</param>
        public ErrorResult(int code, string message, IEnumerable<KeyValuePair<string, object>> context)
            : this(new DatasetPluginError(code, message, context == null
                ? new Dictionary<string, object>(System.StringComparer.OrdinalIgnoreCase)
                : context.ToDictionary(c => c.Key, c => c.Value, System.StringComparer.OrdinalIgnoreCase)))
        {
        }

        /// <summary>
        /// Create new instance of error result.
        /// </summary>
        /// <param name="code">Error code.</param>
        /// <param name="message">Error message.</param>
        /// <param name="context">Error context.</param>
        public ErrorResult(int code, string message, IDictionary<string, object> context = null)
            : this(new DatasetPluginError(code, message, context))
        {
        }
    }
}
