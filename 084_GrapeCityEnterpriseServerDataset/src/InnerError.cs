/*
 * Builds a serializable error tree from an exception by implicit conversion, recursing through
 * inner exceptions. The exception's Data is copied as strings, and a numeric code is rendered as a
 * QueryErrorCodes name with a resultset_ prefix.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace Grapecity.Enterprise.Server.Dataset
{
    class InnerError
	{
		public string ErrorCode { get; set; }
		public string Message { get; set; }
		/// <summary>
		/// Newtonsoft.Json skips this property, so serialized errors carry no stack trace.
		/// </summary>
		[JsonIgnore] public string CallStack { get; set; }
		public InnerError Inner { get; set; }
		public Dictionary<string, string> ErrorDataDict { get; set; } = new Dictionary<string, string>();

		public static implicit operator InnerError(System.Exception exception)
		{
			if (exception == null) return null;
			var data = exception.Data;
			var property = exception.GetType().GetProperty("ErrorCode");
            // The code is resolved in this order. First comes a public ErrorCode property, either
            // enum or int, with UnexpectedException for any other type. Next comes an int in
            // Data["_errorCode"]. Otherwise the code is UnspecifiedException. Example: a
            // QueryException with DocumentNotFound gives resultset_DocumentNotFound, and an int
            // with no enum member renders as its number.
            int errorCode = (int)QueryException.QueryErrorCodes.UnspecifiedException;
            if (property != null)
            {
                var value = property.GetValue(exception);
                errorCode = value is QueryException.QueryErrorCodes queryErrorCode
                    ? (int)queryErrorCode
                    : (value as int?) ?? (int)QueryException.QueryErrorCodes.UnexpectedException;
            }
            else if (exception.Data.Contains("_errorCode"))
            {
                errorCode = (data["_errorCode"] as int?) ?? (int)QueryException.QueryErrorCodes.UnexpectedException;
            }

			// Data keys are converted with ToString, so two keys with equal strings make
			// ToDictionary throw.
			return new InnerError()
			{
				ErrorCode = $"resultset_{(QueryException.QueryErrorCodes)errorCode}",
				ErrorDataDict = data.Keys.Cast<object>().ToDictionary(k => k.ToString(), k => data[k]?.ToString()),
				Message = exception.Message,
				CallStack = exception.StackTrace,
				Inner = (InnerError)exception.InnerException
			};
		}
    }
}
