using System;
using System.Collections.Generic;
using GraphQL;
using GrapeCity.Data.DataSource.Common.Abstraction.Exceptions;
using Grapecity.Enterprise.Server.Dataset.Utils;

namespace Grapecity.Enterprise.Server.Dataset.Controllers.GraphQL
{
    /// <summary>
    /// A GraphQL error of the data source queries and mutations carrying the plug-in's error code
    /// (or a data-source engine code) and a context.
    /// </summary>
    public class CustomGraphQLExecutionError : ExecutionError
    {
        /// <summary>
        /// The numbers are those of DatasetPluginErrorConsts with the same message.
        /// </summary>
        public enum ErrorCode
        {
            InvalidParameter = DatasetPluginErrorConsts.InvalidParamaterErrorCode,
            DocumentExists = DatasetPluginErrorConsts.DataSourceAlreadyExistsErrorCode,
            InvalidName = DatasetPluginErrorConsts.InvalidDocumentNameErrorCode,
            DocumentRefAccessWithSourceRejected = DatasetPluginErrorConsts.NoPermissionToAccessDataSourceCode,
            DocumentNotFound = DatasetPluginErrorConsts.DocumentNotFoundErrorCode,
            DocumentAccessRejected = DatasetPluginErrorConsts.NoPermissionToAccessDocumentCode,
            WrongDocumentType = DatasetPluginErrorConsts.WrongDocmentTypeCode,
            DocumentCannotGetConnection = DatasetPluginErrorConsts.CanNotAccessDatasourceTypeCode,
            MappedDataSourceSchemaNotMatchNameMappingSchema = DatasetPluginErrorConsts.MappingWithContextSchemaNotMatchedErrorCode,
            GetSchemaFailed = DatasetPluginErrorConsts.GetSchemaFailedErrorCode,
        }

        public CustomGraphQLExecutionError(string message) : base(message)
        {
            Context = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        }

        public CustomGraphQLExecutionError(string message, Exception innerException) : base(message, innerException)
        {
            Context = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        }

        public CustomGraphQLExecutionError(int code, string message, IDictionary<string, object> context = null) : base(message)
        {
            Code = code;
            Context = context ?? new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>
        /// An error of the data-source engine, named by its code.
        /// </summary>
        public CustomGraphQLExecutionError(string gcErrorCode, string message, IDictionary<string, object> context = null) : base(message)
        {
            GcErrorCode = gcErrorCode;
            Context = context ?? new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        }

        public CustomGraphQLExecutionError(GcErrorCode gcErrorCode, string message) : this(gcErrorCode.ToString(), message)
        {
        }

        public CustomGraphQLExecutionError(GcErrorCode gcErrorCode, Exception innerException)
            : base(innerException?.Message ?? gcErrorCode.ToString(), innerException)
        {
            GcErrorCode = gcErrorCode.ToString();
            Context = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>
        /// The error as the plain record the schema results list among their errors.
        /// </summary>
        public ExecuteError CustomSerializeExecutionError()
        {
            return new ExecuteError { Code = Code, GcErrorCode = GcErrorCode, Message = Message, Context = Context };
        }

        public new int Code { get; set; }

        public string GcErrorCode { get; set; }

        public new IDictionary<string, object> Context { get; set; }
    }
}
