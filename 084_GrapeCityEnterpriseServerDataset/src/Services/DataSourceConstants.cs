/*
 * Holds fixed data source strings as getter-only static properties; DocumentType and FileExention
 * share one value but can be read separately.
 */
namespace Grapecity.Enterprise.Server.Dataset.Services
{
    internal static class DataSourceConstants
    {
        public static string DocumentType { get; } = "dsc";
        public static string FileExention { get; } = "dsc";

        public static string FilePattern { get; } = @"DataSourceFileId/";
        public static string DataSourceUri { get; } = "uri";
    }
}
