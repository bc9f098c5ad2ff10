using static GrapeCity.Enterprise.Server.AnalysisModel.Exceptions.AnalysisControllerException;

namespace GrapeCity.Enterprise.Server.AnalysisModel.InternalServices
{
    /// <summary>
    /// Error codes of the analysis services: 78xxx for reading the model document, 79xxx for running
    /// a query; the controller's codes are those of ControllerErrorCodes with the same message.
    /// </summary>
    internal static class ErrorCode
    {
        public const int ModelNotFound = 78001;
        public const int NoModelPermission = 78002;
        public const int DocumentDeserializationFailure = 78003;
        public const int NotModelDocument = 78004;

        public const int JsonEngineExecutionFailure = 79001;
        public const int ExecuteEngineExecutionFailure = 79002;
        public const int AnalysisServiceExecutionFailure = 79003;
        public const int AnalysisModelProvider_UnableToConvertDataReader = 79004;
        public const int AnalysisModelProvider_DataReaderEnumeratorNotSupported = 79005;
        public const int ContextNotFound = 79015;

        public const int UnexpectedException = ControllerErrorCodes.UnexpectedException;
        public const int RequiredParamsMissing = ControllerErrorCodes.InvalidDataSourceInfo;
        public const int ProviderTypeNotFound = ControllerErrorCodes.FailedToGetProviderInfo;
        public const int NotFoundResource = ControllerErrorCodes.FailedToGetTableSchema;
        public const int DataSourceConnectionNotAvailable = ControllerErrorCodes.ConnectToDatabaseFailed;
    }

    /// <summary>
    /// Result codes of the cache-mode actions, with the messages of ControllerErrorCodes.
    /// </summary>
    internal static class ResultCode
    {
        public const int DocumentNotFound = ControllerErrorCodes.DocumentNotFound;
        public const int CannotCacheSummarizedModel = ControllerErrorCodes.UnsupportedModelType;
        public const int ReloadingCacheFailed = ControllerErrorCodes.ReloadDataFailed;
    }
}
