/*
 * Reports data provider failures by numeric error code. Each code maps to a message template whose
 * {name} placeholders are replaced by the name and value pairs given to the constructor. The code
 * and each parameter are also stored in Exception.Data, the code as a string under _errCode, so
 * handlers can read them without parsing the message.
 */
using System;
using System.Collections.Generic;

namespace Grapecity.Enterprise.Server.Dataset.Services.Interactions
{
    internal sealed class DataProviderServiceException : Exception
    {
        /// <summary>
        /// Keyed by the ErrorCodes values; a code absent from this table produces the message (No
        /// error messages).
        /// </summary>
        private static readonly IReadOnlyDictionary<int, string> _errors =
            new Dictionary<int, string>()
            {
                { ErrorCodes.UserContextMissed, "User context values required by connection string are missing on current user's scope. Context properties: {contexts}" },
                { ErrorCodes.DatabaseNotConfigured, "'Database' is not configured on connection." },
                { ErrorCodes.ProviderNotRegistered, "Provider {provider} not registered." },
                { ErrorCodes.ProviderNotSupportDirectQuery, "Provider {provider} does not support DirectQuery data analysis feature." },
                { ErrorCodes.ProviderNotAssigned, "Provider is not assigned." },
                { ErrorCodes.CreateConnectionFailed, "Failed to create connection." },
                { ErrorCodes.OpenConnectionFailed, "Failed to open connection." },
                { ErrorCodes.GetColumnsFailed, "Failed to get the columns." },
                { ErrorCodes.GetForeignKeysFailed, "Failed to get the foreign keys." },
                { ErrorCodes.GetTablesFailed, "Failed to get tables." },
                { ErrorCodes.GetViewsFailed, "Failed to get views." },
                { ErrorCodes.TestConnectionFailed, "Failed to test connection." },
                { ErrorCodes.ExecuteSqlFailed, "Failed to execute SQL." },
                { ErrorCodes.ReadSqlDataFailed, "Failed to read SQL data." },
                { ErrorCodes.GetDatabasesFailed, "Failed to get databases." },
            };

        public int ErrorCode { get; }

        internal DataProviderServiceException(int errorCode, Exception innerException) :
            this(errorCode, null, innerException)
        {
        }

        /// <summary>
        /// Single-placeholder form; for example, ValidateProvider passes name provider with the
        /// provider name as value.
        /// </summary>
        internal DataProviderServiceException(int errorCode, string name1, string value1, Exception innerException) :
            this(errorCode, new Dictionary<string, string>()
            {
                {name1, value1},
            }, innerException)
        {
        }

        internal DataProviderServiceException(int errorCode, string name1, string value1, string name2, string value2, Exception innerException) :
            this(errorCode, new Dictionary<string, string>()
            {
                {name1, value1},
                {name2, value2},
            }, innerException)
        {
        }

        /// <summary>
        /// Every other constructor ends here. A parameter whose key is already in Data is skipped,
        /// so a parameter named _errCode cannot overwrite the stored code.
        /// </summary>
        internal DataProviderServiceException(int errorCode, IReadOnlyDictionary<string, string> paramValues, Exception innerException) :
            base(FormatMessage(errorCode, paramValues), innerException)
        {
            this.ErrorCode = errorCode;

            this.Data.Add("_errCode", errorCode.ToString());
            if (paramValues != null)
            {
                foreach (var paramValue in paramValues)
                {
                    if (!Data.Contains(paramValue.Key))
                    {
                        this.Data.Add(paramValue.Key, paramValue.Value);
                    }
                }
            }
        }

        /// <summary>
        /// Replaces each {key} with its value; for example, ProviderNotRegistered with
        /// provider=MyDb gives Provider MyDb not registered. A placeholder with no matching
        /// parameter stays in the text as written.
        /// </summary>
        private static string FormatMessage(int errorCode, IReadOnlyDictionary<string, string> paramValues)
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
            return "(No error messages)";
        }

        /// <summary>
        /// The codes run without gaps from 93001 to 93015, and each has a template in _errors.
        /// </summary>
        internal static class ErrorCodes
        {
            public const int UserContextMissed = 93001;

            public const int DatabaseNotConfigured = 93002;

            public const int ProviderNotRegistered = 93003;

            public const int ProviderNotSupportDirectQuery = 93004;

            public const int ProviderNotAssigned = 93005;

            public const int CreateConnectionFailed = 93006;

            public const int OpenConnectionFailed = 93007;

            public const int GetColumnsFailed = 93008;

            public const int GetForeignKeysFailed = 93009;

            public const int GetTablesFailed = 93010;

            public const int GetViewsFailed = 93011;

            public const int TestConnectionFailed = 93012;

            public const int ExecuteSqlFailed = 93013;

            public const int ReadSqlDataFailed = 93014;

            public const int GetDatabasesFailed = 93015;
        }
    }
}
