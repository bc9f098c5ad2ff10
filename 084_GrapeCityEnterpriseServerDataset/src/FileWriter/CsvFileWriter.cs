using System.Globalization;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using CsvHelper;

namespace Grapecity.Enterprise.Server.Dataset.FileWriter
{
    /// <summary>
    /// Writes a header row of column names, then one record per row.
    /// </summary>
    public class CsvFileWriter : IFileWriter
    {
        public async Task WriteFileAsync(Stream stream, FileContent datasetDatam, ExportAdvancedSetting advancedSetting)
        {
            using (var writer = new StreamWriter(stream, new UTF8Encoding(true), 4096, leaveOpen: true))
            using (var csv = new CsvWriter(writer, CultureInfo.InvariantCulture, leaveOpen: true))
            {
                foreach (var col in datasetDatam.Cols)
                {
                    csv.WriteField(col.Name);
                }
                await csv.NextRecordAsync();

                foreach (var row in datasetDatam.Rows)
                {
                    foreach (var cell in row)
                    {
                        csv.WriteField(cell);
                    }
                    await csv.NextRecordAsync();
                }
                await csv.FlushAsync();
            }
        }
    }
}
