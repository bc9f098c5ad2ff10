/*
 * Declares one async operation that writes a dataset's FileContent to a caller-given stream, using
 * export advanced settings.
 */
using System.IO;
using System.Threading.Tasks;

namespace Grapecity.Enterprise.Server.Dataset.FileWriter
{
    public interface IFileWriter
    {
        Task WriteFileAsync(Stream stream, FileContent datasetDatam, ExportAdvancedSetting advancedSetting);
    }
}
