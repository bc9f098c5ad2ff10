using System;
using System.Collections.Generic;
using System.Linq;

namespace Grapecity.Enterprise.Server.Areas.Admin.Erros
{
    public class AdminUploadError
    {
        public AdminUploadError()
        {
            Context = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        }

        public AdminUploadError(string code, string message, IEnumerable<KeyValuePair<string, object>> context = null)
        {
            ErrorCode = code;
            ErrorMessage = message;
            Context = context == null ? new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase) : context.ToDictionary(c => c.Key, c => c.Value, StringComparer.OrdinalIgnoreCase);
        }

        public AdminUploadError(string code, string message, IDictionary<string, object> context)
        {
            ErrorCode = code;
            ErrorMessage = message;
            Context = context ?? new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>
        /// error code
        /// </summary>
        public string ErrorCode { get; set; }

        /// <summary>
        /// error message
        /// </summary>
        public string ErrorMessage { get; set; }

        /// <summary>
        /// error provider
        /// </summary>
        public IDictionary<string, object> Context { get; set; }
    }
}
