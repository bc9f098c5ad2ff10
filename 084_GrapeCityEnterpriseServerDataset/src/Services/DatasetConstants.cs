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
    }
}
