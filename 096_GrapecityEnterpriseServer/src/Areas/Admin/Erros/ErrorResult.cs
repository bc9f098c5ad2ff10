using Microsoft.AspNetCore.Mvc;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Grapecity.Enterprise.Server.Areas.Admin.Erros
{
    public class ErrorResult : JsonResult
    {
        public ErrorResult(AdminUploadError error) : base(new { error = error })
        {
        }

        public ErrorResult(string code, string message, IEnumerable<KeyValuePair<string, object>> context) : this(new AdminUploadError(code, message, context == null ? new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase) : context.ToDictionary(c => c.Key, c => c.Value, StringComparer.OrdinalIgnoreCase)))
        {
        }

        public ErrorResult(string code, string message, IDictionary<string, object> context = null) : this(new AdminUploadError(code, message, context))
        {
        }
    }
}
