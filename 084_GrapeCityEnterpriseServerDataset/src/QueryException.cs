/*
 * An exception that carries a QueryErrorCodes value plus named string parameters. Factory methods
 * choose the code and parameter names, and every constructor funnels into the dictionary
 * constructor. That constructor formats the message from a template table and copies the
 * parameters into Exception.Data. It then adds any entries from the inner exception's Data that
 * are not already present. InnerError reads ErrorCode and Data from this type to build its code
 * string and data map.
 */
using System;
using System.Collections.Generic;
using Grapecity.Enterprise.Server.Dataset.Model;

namespace Grapecity.Enterprise.Server.Dataset
{
    sealed class QueryException : Exception
    {
        /// <summary>
        /// Values are numbered from 1000 in declaration order, so DocumentNotFound is 1009 and
        /// UnspecifiedException is 1017. InnerError casts ints back to this enum, so inserting or
        /// reordering members changes which names those ints map to.
        /// </summary>
        internal enum QueryErrorCodes
        {
            ParametersIsEmpty = 1000,
            DocumentIdIsEmpty,
            QueryIsEmpty,
            UnrecognizedPayloadFormat,
            FailedToParseParameters,
            ParameterValueFormatError,
            UnrecognizedParameterName,
            UnrecognizedParameterValue,
            DuplicatedParameterName,
            DocumentNotFound,
            UnsupportedDocumentType,
            UnsupportedQueryType,
            GenerateResultSetFailed,
            FormatResultSetFailed,
            UnsupportedResultFormatType,
            OperationCanceled,
            UnexpectedException,
            UnspecifiedException,
        }

		/// <summary>
		/// Holds a template per code, in which {name} placeholders are replaced by parameter
		/// values. Codes without an entry get the fallback message from FormatMessage.
		/// </summary>
		private static readonly IReadOnlyDictionary<QueryErrorCodes, string> _errors = new Dictionary<QueryErrorCodes, string>
		{
		};
		public static QueryException Create(QueryErrorCodes errorCode, Exception innerException = null)
		{
			return new QueryException(errorCode, innerException);
		}

		#region Specific Exceptions

		public static QueryException UnsupportedDocumentType(string documentTitle, string documentType)
        {
			return new QueryException(QueryErrorCodes.UnsupportedDocumentType, "docTitle", documentTitle, "docType", documentType, null);
        }

		public static QueryException UnsupportedQueryType(string dataProviderName, QueryType queryType)
        {
			return new QueryException(QueryErrorCodes.UnsupportedQueryType, "providerName", dataProviderName, "queryType", queryType.ToString(), null);
        }

		public static QueryException UnsupportedResultFormatType(ResultFormat resultFormat)
        {
			return new QueryException(QueryErrorCodes.UnsupportedResultFormatType, "resultFormat", resultFormat.ToString(), null);
        }

		public static QueryException ParameterValueFormatError(string parameterName, string parameterValue)
        {
			return new QueryException(QueryErrorCodes.ParameterValueFormatError, "parameterName", parameterName, "parameterValue", parameterValue, null);
        }

        public static QueryException UnrecognizedParameterValue(string parameterName, string expectedValue, string actualValue)
        {
            // Three parameters are more than the two-pair constructors take, so this calls the
            // dictionary constructor directly.
            return new QueryException(QueryErrorCodes.UnrecognizedParameterValue, new Dictionary<string, string>
            {
                {"parameterName", parameterName},
                {"expectedValue", expectedValue},
                {"actualValue", actualValue}
            }, null);
        }

        public static QueryException UnrecognizedParameterName(string parameterName)
        {
			return new QueryException(QueryErrorCodes.UnrecognizedParameterName, "parameterName", parameterName, null);
        }

        public static QueryException DuplicatedParameterName(string parameterName)
        {
			return new QueryException(QueryErrorCodes.DuplicatedParameterName, "parameterName", parameterName, null);
        }
		#endregion

		#region ctor

		public QueryErrorCodes ErrorCode { get; }

		internal QueryException(QueryErrorCodes errorCode) :
			this(errorCode, null, null)
		{
        }

		internal QueryException(QueryErrorCodes errorCode, Exception innerException) :
			this(errorCode, null, innerException)
		{
        }

		internal QueryException(QueryErrorCodes errorCode, string name1, string value1, Exception innerException) :
			this(errorCode, new Dictionary<string, string> { { name1, value1 } }, innerException)
		{
		}

		/// <summary>
		/// Both names go into one dictionary initializer, so passing the same name twice throws
		/// ArgumentException before the exception is built.
		/// </summary>
		internal QueryException(QueryErrorCodes errorCode, string name1, string value1, string name2, string value2, Exception innerException) :
			this(errorCode, new Dictionary<string, string> { { name1, value1 }, { name2, value2 } }, innerException)
		{
		}
		internal QueryException(QueryErrorCodes errorCode, IReadOnlyDictionary<string, string> paramValues, Exception innerException) :
			base(FormatMessage(errorCode, paramValues), innerException)
		{
            ErrorCode = errorCode;
            if (paramValues != null)
            {
                foreach (var paramValue in paramValues)
                {
                    if (!Data.Contains(paramValue.Key))
                        Data.Add(paramValue.Key, paramValue.Value);
                }
            }

            // Inner Data entries are merged after this exception's own parameters, so on a shared
            // key the outer value wins. Keys are stored as strings. Example: outer parameterName=a
            // and inner parameterName=b keeps a.
            if (innerException != null)
            {
                foreach (var key in innerException.Data.Keys)
                {
                    var keyString = key.ToString();
                    var value = innerException.Data[key];
                    if (!Data.Contains(keyString))
                        Data[keyString] = value;
                }
            }
        }

		/// <summary>
		/// Replaces each {key} occurrence with its value, in dictionary order. A value that itself
		/// contains a placeholder can therefore be expanded by a later key.
		/// </summary>
		private static string FormatMessage(QueryErrorCodes errorCode, IReadOnlyDictionary<string, string> paramValues)
		{
			if (_errors.TryGetValue(errorCode, out var message))
			{
				if (paramValues != null)
				{
					foreach (var paramValue in paramValues)
					{
						message = message.Replace("{" + paramValue.Key + "}", paramValue.Value);
					}
					return message;
				}
				return message;
			}
			// This is the fallback when a code has no template, for example "(No error messages.
			// ErrorCode is DocumentNotFound)".
			return $"(No error messages. ErrorCode is {errorCode})";
		}

		#endregion
	}
}
