using System;

namespace Grapecity.Enterprise.Server.Services.ImportExportService
{
    /// <summary>
    /// A document or setting that failed to export.
    /// </summary>
    public class ExportException : Exception
    {
        public ExportException(string message, Exception innerException) : base(message, innerException)
        {
        }

        public string Id { get; set; }

        public string Type { get; set; }

        public string Name { get; set; }

        public bool IsDocument { get; set; }
    }
}
