namespace Grapecity.Enterprise.Server.Dataset.Services
{
    internal static class DatasetConstants
    {
        /// <summary>
        /// File extensions here have no leading dot, except DotStreamingDatasetFileExtension.
        /// </summary>
        public static string DocumentType { get; } = "dataset";
        public static string FileExtension { get; } = "dst";

        public static string FileExtensionWithCOT { get; } = "cdst";

        public static string StreamingDatasetFileExtension { get; } = "sdst";

        /// <summary>
        /// Must stay equal to "." plus StreamingDatasetFileExtension.
        /// </summary>
        public static string DotStreamingDatasetFileExtension { get; } = ".sdst";

        public static string PushDatasetFileExtension { get; } = "pdst";

        public static string DirectDataset { get; } = "directdataset";

        public static string CachedDataset { get; } = "cacheddataset";

        public static string StreamingDataset { get; } = "streamingdataset";

        public static string PushDataset { get; } = "pushdataset";

        /// <summary>
        /// Meta key telling whether a cached dataset's table is refreshed incrementally.
        /// </summary>
        public const string Meta_SupportIncrementalUpdate = "DATASET_SUPPORT_INCREMENTAL_UPDATE";

        /// <summary>
        /// The ParameterType values of a dataset query parameter.
        /// </summary>
        public static class QueryParameterTypes
        {
            public const string UserInput = ParameterType.USER_INPUT;
            public const string UserContext = ParameterType.USER_CONTEXT;
            public const string OrgnizationContext = ParameterType.ORGANIZATION_CONTEXT;
            public const string Constant = ParameterType.CONSTANT;
        }

        /// <summary>
        /// The DataType values of a query parameter, as the parameter definitions spell them.
        /// </summary>
        public static class ConstantDataType
        {
            public const string Integer = "Integer";
            public const string Float = "Float";
            public const string Number = "Number";
            public const string String = "String";
            public const string DateTime = "DateTime";
            public const string Date = "Date";
            public const string Boolean = "Boolean";
            public const string Guid = "Guid";
        }

        /// <summary>
        /// Claim types of the signed-in user; organization properties are claims named with the
        /// "tenant$" prefix.
        /// </summary>
        public static class UserClaims
        {
            public const string Role = "role";
            public const string TenantProRefix = "tenant$";
            public const string TenantId = TenantProRefix + "id";
        }
    }
}
