using System.Collections.Generic;
using System.Linq;

namespace Grapecity.Enterprise.Server.Dataset.Utils
{
    /// <summary>
    /// Contains dataset plugin error constants.
    /// </summary>
    internal class DatasetPluginErrorConsts
    {
        /// <summary>
        ///  Content server invalid parameter error code.
        /// </summary>
        public const int InvalidParamaterErrorCode = 100001;

        /// <summary>
        ///  Content server invalid parameter error message.
        /// </summary>
        public const string InvalidParameterErrorMessage = "Invalid parameter.";

        /// <summary>
        /// Internal server error code.
        /// </summary>
        public const int InternalServerErrorCode = 100002;

        /// <summary>
        /// Internal server error message.
        /// </summary>
        public const string InternalServerErrorMessage = "Internal server error.";

        /// <summary>
        /// Data source already exists error code.
        /// </summary>
        public const int DataSourceAlreadyExistsErrorCode = 100003;

        /// <summary>
        /// Data source already exists error message.
        /// </summary>
        public const string DataSourceAlreadyExistsErrorMessage = "Data source already exists.";

        /// <summary>
        /// Dataset already exists error code.
        /// </summary>
        public const int DatasetAlreadyExistsErrorCode = 100004;

        /// <summary>
        /// Data set already exists error message.
        /// </summary>
        public const string DatasetAlreadyExistsErrorMessage = "Dataset already exists.";

        /// <summary>
        /// Data provider not found error code.
        /// </summary>
        public const int DataProviderNotFoundCode = 100005;

        /// <summary>
        /// Data provider not found error message.
        /// </summary>
        public const string DataProviderNotFoundErrorMessage = "Data provider not found.";

        /// <summary>
        /// Data source name empty error code.
        /// </summary>
        public const int DataSourceNameEmptyErrorCode = 100006;

        /// <summary>
        /// Data source name empty error message.
        /// </summary>
        public const string DataSourceNameEmptyErrorMessage = "Data source name can not be empty.";

        /// <summary>
        /// Data provider empty error code.
        /// </summary>
        public const int DataProviderEmptyErrorCode = 100007;

        /// <summary>
        /// Data provider empty error message.
        /// </summary>
        public const string DataProviderEmptyErrorMessage = "Data privder can not be empty.";

        /// <summary>
        /// Connection string empty error code.
        /// </summary>
        public const int ConnectionStringEmptyErrorCode = 100008;

        /// <summary>
        /// Connection string empty error message.
        /// </summary>
        public const string ConnectionStringEmptyErrorMessage = "Connection string can not be empty.";

        /// <summary>
        /// Document being updated code.
        /// </summary>
        public const int DocumentBeingUpdatedErrorCode = 100009;

        /// <summary>
        /// Document being updated messgae.
        /// </summary>
        public const string DocumentBeingUpdatedErrorMessage = "This document is being updated by another operation. Please try later.";

        /// <summary>
        /// No permission to create data source code.
        /// </summary>
        public const int NoPermissionToCreateDataSourceCode = 100010;

        /// <summary>
        /// No permission to create data source message.
        /// </summary>
        public const string NoPermissionToCreateDataSourceErrorMessage = "You don't have permission to create data source.";

        /// <summary>
        /// No license to create data source code.
        /// </summary>
        public const int NoLicenseToCreateDataSourceCode = 100011;

        /// <summary>
        /// No license to create data source message.
        /// </summary>
        public const string NoLicenseToCreateDataSourceErrorMessage = "You don't have enough license to create data source.";

        /// <summary>
        /// User context not found error code.
        /// </summary>
        public const int UserContextNotFoundErrorCode = 100012;

        /// <summary>
        /// User context not found error message.
        /// </summary>
        public const string UserContextNotFoundErrorMessage = "Can not find user context in available claims.";

        /// <summary>
        /// Invalid document name code.
        /// </summary>
        public const int InvalidDocumentNameErrorCode = 100013;

        /// <summary>
        /// Invalid document name message.
        /// </summary>
        public const string InvalidDocumentNameErrorMessage = "Invalid document name. Document name can not be empty and please do not use restricted symbols < > \\ : ? * / | \" and do not use . (dot) as the first symbol in the document name.";

        /// <summary>
        /// No permission to access datasource code.
        /// </summary>
        public const int NoPermissionToAccessDataSourceCode = 100014;

        /// <summary>
        /// No permission to access datasource message.
        /// </summary>
        public const string NoPermissionToAccessDataSourceErrorMessage = "You have not enough permission to access datasource.";

        /// <summary>
        /// No permission to refresh cot code.
        /// </summary>
        public const int NoPermissionToRefreshCotCode = 100015;

        /// <summary>
        /// No permission to refresh cot message.
        /// </summary>
        public const string NoPermissionToRefreshCotErrorMessage = "You have not enough permission to access referenced datasources, or one or more datasources do not exist.";

        /// <summary>
        /// Data source convert field type error code.
        /// </summary>
        public const int CanNotConvertErrorCode = 100016;

        /// <summary>
        /// Data source convert field type error message.
        /// </summary>
        public const string CanNotConvertErrorMessage = "The condition field type is inconsistent and can not be converted.";

        /// <summary>
        /// Invalid user context value error code.
        /// </summary>
        public const int InvalidUserContextValueErrorCode = 100017;

        /// <summary>
        /// Invalid user context value error message.
        /// </summary>
        public const string InvalidUserContextValueErrorMessage = "The user context value is invalid and can not be converted.";

        /// <summary>
        /// Document not found error code.
        /// </summary>
        public const int DocumentNotFoundErrorCode = 100018;

        /// <summary>
        /// Document not found message.
        /// </summary>
        public const string DocumentNotFoundErrorMessage = "Document not found.";

        /// <summary>
        /// No permission to access document error code.
        /// </summary>
        public const int NoPermissionToAccessDocumentCode = 100019;

        /// <summary>
        /// No permission to access document message.
        /// </summary>
        public const string NoPermissionToAccessDocumentErrorMessage = "You don't have permission to access the document.";

        /// <summary>
        /// Wrong document type code.
        /// </summary>
        public const int WrongDocmentTypeCode = 100020;

        /// <summary>
        /// Wrong document type message.
        /// </summary>
        public const string WrongDocmentTypeErrorMessage = "Wrong document type.";

        /// <summary>
        /// Can not access datasource.
        /// </summary>
        public const int CanNotAccessDatasourceTypeCode = 100021;

        /// <summary>
        /// Cannot access datasource message.
        /// </summary>
        public const string CanNotAccessDatasourceErrorMessage = "Can not connect to datasource {name}.";


        /// <summary>
        /// No permission to update data set.
        /// </summary>
        public const int NoPermissionToUpdateDatasetCode = 100022;

        /// <summary>
        /// No permission to update data set message.
        /// </summary>
        public const string NoPermissionToUpdateDatasetErrorMessage = "You don't have permission to update data set.";

        /// <summary>
        /// No available cot worker.
        /// </summary>
        public const int NoAvailableCotWorkerErrorCode = 100023;

        /// <summary>
        /// No available cot worker.
        /// </summary>
        public const string NoAvailableCotWorkerErrorMessage = "No available COT worker.";

        /// <summary>
        /// Invalid value error code.
        /// </summary>
        public const int InvalidValueErrorCode = 100024;
        
        /// <summary>
        /// Invalid value error message.
        /// </summary>
        public const string InvalidValueErrorMessage = "The '{0}' with the value of '{1}' on {2} is an invalid {3} value.";
        /// <summary>
        /// MultipleValueInSingleType error code.
        /// </summary>
        public const int MultipleValueInSingleTypeErrorCode = 100025;
        
        /// <summary>
        /// MultipleValueInSingleType error message.
        /// </summary>
        public const string MultipleValueInSingleTypeErrorMessage = "The '{0}' has more than 1 values but it is a single {1} value on {2}.";
        
        /// <summary>
        /// Literal cannot convert to datatype error code.
        /// </summary>
        public const int CanNotConvertToDataTypeErrorCode = 100026;
        
        /// <summary>
        /// Literal cannot convert to datatype error message.
        /// </summary>
        public const string CanNotConvertToDataTypeErrorMessage = "The literal value '{0}' of constant parameter '{1}' can not be converted to data type {2}.";

        /// <summary>
        /// Mapping config invalid dataset error code.
        /// </summary>
        public const int MappingConfigInvalidDatasetCode = 100027;

        /// <summary>
        /// Mapping config invalid dataset message.
        /// </summary>
        public const string MappingConfigInvalidDatasetErrorMessage = "The datasource mapping file is invalid.";


        /// <summary>
        /// Mapping config table name dataset error code.
        /// </summary>
        public const int MappingConfigInvalidTableNameDatasetCode = 100028;

        /// <summary>
        /// Mapping config table name dataset message.
        /// </summary>
        public const string MappingConfigInvalidTableNameDatasetErrorMessage = "The datasource mapping file table name is invalid.";

        /// <summary>
        /// Mapping config invalid column name error code.
        /// </summary>
        public const int MappingConfigInvalidColumnNameDatasetCode = 100029;

        /// <summary>
        /// Mapping config invalid column name message.
        /// </summary>
        public const string MappingConfigInvalidColumnNameDatasetErrorMessage = "The datasource mapping file column name is invalid.";

        /// <summary>
        /// Mapped datasource with context field name mapping error code.
        /// </summary>
        public const int MappingWithContextSchemaNotMatchedErrorCode = 100030;

        /// <summary>
        /// Mapped datasource with context field name mapping message.
        /// </summary>
        public const string MappingWithContextSchemaNotMatchedErrorMessage = "The mapped datasource connection string has used the context field for name mapping, and the mapped datasource schema does not match the name mapping schema.";

        /// <summary>
        /// Get mapping file failed error code.
        /// </summary>
        public const int GetMappingFileFailedErrorCode = 100031;

        /// <summary>
        /// Get mapping file failed error message.
        /// </summary>
        public const string GetMappingFileFailedErrorMessage = "Get mapping template file failed.";

        /// <summary>
        /// Unknown database code.
        /// </summary>
        public const int UnknownDatabaseErrorCode = 100032;

        /// <summary>
        /// Unknown database message.
        /// </summary>
        public const string UnknownDatabaseErrorMessage = "Unknown database.";

        /// <summary>
        /// Database should not be null code.
        /// </summary>
        public const int DatabaseOptionEmptyErrorCode = 100033;

        /// <summary>
        /// Database should not be null message.
        /// </summary>
        public const string DatabaseOptionEmptyErrorMessage = "Database option cannot be empty.";

        /// <summary>
        /// Get schema failed code.
        /// </summary>
        public const int GetSchemaFailedErrorCode = 100034;

        /// <summary>
        /// Get schema failed message.
        /// </summary>
        public const string GetSchemaFailedErrorMessage = "Get schema failed.";

        /// <summary>
        /// The context parameter value is null or empty.
        /// </summary>
        public const int ContextParameterValueIsEmpty = 100035;

        /// <summary>
        /// The context parameter value is null or empty.
        /// </summary>
        public const string ContextParameterValueIsEmptyErrorMessage = "The context parameter value is null or empty.";


        /// <summary>
        /// Connect JDBC proxy failed error code.
        /// </summary>
        public const int ConnectJDBCProxyFailedErrorCode = 5001;

        /// <summary>
        /// Connect JDBC proxy failed error message.
        /// </summary>
        public const string ConnectJDBCProxyFailedErrorMessage = "Can not connect to JDBC proxy.";

        /// <summary>
        /// Connection string does not match provider error code.
        /// </summary>
        public const int ConnectionStringNotMatchProviderErrorCode = 5002;

        /// <summary>
        /// Connection string does not match provider error message.
        /// </summary>
        public const string ConnectionStringNotMatchProviderErrorMessage = "The provider and the connection string do not match";

        /// <summary>
        /// Test connection failed error code.
        /// </summary>
        public const int TestConnectionFailedErrorCode = 5003;

        /// <summary>
        /// Test connection failed error message.
        /// </summary>
        public const string TestConnectionFailedErrorMessage = "Test connection failed. Please check the connection string.";

        /// <summary>
        /// The protected constructor keeps this constant holder from being created from outside,
        /// while still letting a subclass add codes of its own. The codes run from 100001 to 100035
        /// with no gaps, and the connection codes sit apart in a 5001 to 5003 range, so a new code
        /// should take the next free number in its range and never reuse one.
        /// </summary>
        protected DatasetPluginErrorConsts()
        {
        }
    }

    /// <summary>
    /// Content error.
    /// </summary>
    public class DatasetPluginError
    {
        /// <summary>
        /// Create empty content server error.
        /// </summary>
        public DatasetPluginError()
        {
            // Context keys compare without regard to case, so "Name" and "name" point to the same
            // entry. A caller reading the context back does not have to match the casing that was
            // used when the error was built.
            Context = new Dictionary<string, object>(System.StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Create content server error.
        /// </summary>
        /// <param name="code">Error code.</param>
        /// <param name="message">Error message.</param>
        /// <param name="context">Error context.</param>
        public DatasetPluginError(int code, string message, IEnumerable<KeyValuePair<string, object>> context = null)
        {
            // Code and message are stored exactly as given. Neither is checked, so a null message
            // or a code outside the known ranges is kept unchanged.
            Code = code;
            Message = message;
            // A null context becomes an empty dictionary, so Context is never null after this
            // constructor runs. Pairs that are passed in are copied into a new dictionary that
            // ignores case. Two keys that differ only by case, such as "name" and "Name", make
            // ToDictionary throw an ArgumentException instead of one value replacing the other.
            Context = context == null
                ? new Dictionary<string, object>(System.StringComparer.OrdinalIgnoreCase)
                : context.ToDictionary(c => c.Key, c => c.Value, System.StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Create content server error.
        /// </summary>
        /// <param name="code">Error code.</param>
        /// <param name="message">Error message.</param>
        /// <param name="context">Error context.</param>
        public DatasetPluginError(int code, string message, IDictionary<string, object> context)
        {
            // This overload takes a dictionary and passes it straight through to Context. If its
            // comparer ignores case, that behaviour carries over, but a case-sensitive dictionary
            // from the caller stays case-sensitive.
            Code = code;
            Message = message;
            // Only a null dictionary is replaced, and the replacement ignores case. Any other
            // instance is stored as the same object, so changes the caller makes to it later also
            // show up in this error.
            Context = context ?? new Dictionary<string, object>(System.StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Gets or sets the error code.
        /// </summary>
        public int Code { get; set; }

        /// <summary>
        /// Gets or sets the error message.
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// Gets or sets the error context.
        /// </summary>
        public IDictionary<string, object> Context { get; set; }
    }

    /// <summary>
    /// Provides a set of predefined content server errors.
    /// </summary>
    internal class DatasetPluginErrors
    {
        /// <summary>
        /// Content server invalid parameter error.
        /// </summary>
        public static DatasetPluginError InvalidParameterError(string name)
        {
            // The parameter name goes into the context under the key "name" instead of into the
            // message. The message text stays the same for every parameter, and clients can read
            // the name from the context.
            return new DatasetPluginError(DatasetPluginErrorConsts.InvalidParamaterErrorCode, DatasetPluginErrorConsts.InvalidParameterErrorMessage, new KeyValuePair<string, object>[] { new KeyValuePair<string, object>("name", name) });
        }

        /// <summary>
        /// Internal server error.
        /// </summary>
        public static DatasetPluginError InternalServerError(string message)
        {
            // The detailed message goes into the context under the key "message". The top-level
            // message always stays the general internal-error text.
            return new DatasetPluginError(DatasetPluginErrorConsts.InternalServerErrorCode, DatasetPluginErrorConsts.InternalServerErrorMessage, new KeyValuePair<string, object>[] { new KeyValuePair<string, object>("message", message) });
        }

        /// <summary>
        /// Data source already exists error.
        /// </summary>
        /// <param name="name">data source name</param>
        public static DatasetPluginError DataSourceAlreadyExistsError(string name)
        {
            // Stores the clashing data source name under the key "name", the same key that the
            // dataset variant uses.
            return new DatasetPluginError(DatasetPluginErrorConsts.DataSourceAlreadyExistsErrorCode, DatasetPluginErrorConsts.DataSourceAlreadyExistsErrorMessage, new KeyValuePair<string, object>[] { new KeyValuePair<string, object>("name", name) });
        }

        /// <summary>
        /// Dataset already exists error.
        /// </summary>
        /// <param name="name">Dataset name</param>
        public static DatasetPluginError DatasetAlreadyExistsError(string name)
        {
            return new DatasetPluginError(DatasetPluginErrorConsts.DatasetAlreadyExistsErrorCode, DatasetPluginErrorConsts.DatasetAlreadyExistsErrorMessage, new KeyValuePair<string, object>[] { new KeyValuePair<string, object>("name", name) });
        }

        /// <summary>
        /// Document being updated error.
        /// </summary>
        public static DatasetPluginError DocumentBeingUpdatedError()
        {
            // Passing null explicitly matches the array overload, because a null literal converts
            // to IEnumerable as readily as to IDictionary and the compiler picks the more specific
            // overload. Either way the context ends up empty.
            return new DatasetPluginError(DatasetPluginErrorConsts.DocumentBeingUpdatedErrorCode, DatasetPluginErrorConsts.DocumentBeingUpdatedErrorMessage, null);
        }

        /// <summary>
        /// Invalid document name error.
        /// </summary>
        public static DatasetPluginError InvalidDocumentNameError()
        {
            // No context is passed, so the optional null applies and the context is empty. The
            // message itself already lists the rules for a document name.
            return new DatasetPluginError(DatasetPluginErrorConsts.InvalidDocumentNameErrorCode, DatasetPluginErrorConsts.InvalidDocumentNameErrorMessage);
        }

        /// <summary>
        /// No permission to refresh cot.
        /// </summary>
        public static DatasetPluginError NoPermissionToRefreshCot()
        {
            return new DatasetPluginError(DatasetPluginErrorConsts.NoPermissionToRefreshCotCode, DatasetPluginErrorConsts.NoPermissionToRefreshCotErrorMessage);
        }

        /// <summary>
        /// Data source convert field type error.
        /// </summary>
        public static DatasetPluginError CanNotConvertError()
        {
            return new DatasetPluginError(DatasetPluginErrorConsts.CanNotConvertErrorCode, DatasetPluginErrorConsts.CanNotConvertErrorMessage);
        }

        /// <summary>
        /// No permission to update data set error.
        /// </summary>
        public static DatasetPluginError NoPermissionToUpdateDatasetError()
        {
            return new DatasetPluginError(DatasetPluginErrorConsts.NoPermissionToUpdateDatasetCode, DatasetPluginErrorConsts.NoPermissionToUpdateDatasetErrorMessage);
        }

        /// <summary>
        /// Mapping config invalid dataset error.
        /// </summary>
        public static DatasetPluginError MappingConfigInvalidDatasetError()
        {
            return new DatasetPluginError(DatasetPluginErrorConsts.MappingConfigInvalidDatasetCode, DatasetPluginErrorConsts.MappingConfigInvalidDatasetErrorMessage);
        }

        /// <summary>
        /// Mapping config table name dataset error.
        /// </summary>
        public static DatasetPluginError MappingConfigInvalidTableNameDatasetError()
        {
            return new DatasetPluginError(DatasetPluginErrorConsts.MappingConfigInvalidTableNameDatasetCode, DatasetPluginErrorConsts.MappingConfigInvalidTableNameDatasetErrorMessage);
        }

        /// <summary>
        /// Mapping config invalid column name dataset error.
        /// </summary>
        public static DatasetPluginError MappingConfigInvalidColumnNameDatasetError()
        {
            return new DatasetPluginError(DatasetPluginErrorConsts.MappingConfigInvalidColumnNameDatasetCode, DatasetPluginErrorConsts.MappingConfigInvalidColumnNameDatasetErrorMessage);
        }

        /// <summary>
        /// Mapped datasource with context field name mapping error.
        /// </summary>
        public static DatasetPluginError MappingWithContextSchemaNotMatched()
        {
            return new DatasetPluginError(DatasetPluginErrorConsts.MappingWithContextSchemaNotMatchedErrorCode, DatasetPluginErrorConsts.MappingWithContextSchemaNotMatchedErrorMessage);
        }

        /// <summary>
        /// Get mapping file failed error.
        /// </summary>
        public static DatasetPluginError GetMappingFileFailed()
        {
            return new DatasetPluginError(DatasetPluginErrorConsts.GetMappingFileFailedErrorCode, DatasetPluginErrorConsts.GetMappingFileFailedErrorMessage);
        }

        /// <summary>
        /// The context parameter value is null or empty error.
        /// </summary>
        public static DatasetPluginError ContextParameterValueEmptyError()
        {
            // This uses the constant without the usual ErrorCode suffix, but it is still the
            // 100035 code. The message ends up the same whichever overload is chosen.
            return new DatasetPluginError(DatasetPluginErrorConsts.ContextParameterValueIsEmpty, DatasetPluginErrorConsts.ContextParameterValueIsEmptyErrorMessage);
        }
    }
}
