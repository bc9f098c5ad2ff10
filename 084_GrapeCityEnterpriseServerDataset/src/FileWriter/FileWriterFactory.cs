using System;

namespace Grapecity.Enterprise.Server.Dataset.FileWriter
{
    /// <summary>
    /// Picks the export writer for DatasetExportModel.fileType ("csv" or "json", any case); another
    /// type throws NotSupportedException, which the export endpoint returns as 500.
    /// </summary>
    public static class FileWriterFactory
    {
        public static IFileWriter CreateFileWriter(string fileType)
        {
            switch (fileType?.Trim().TrimStart('.').ToLowerInvariant())
            {
                case "csv":
                    return new CsvFileWriter();
                case "json":
                    return new JsonFileWriter();
                default:
                    throw new NotSupportedException($"Export file type '{fileType}' is not supported.");
            }
        }
    }
}
