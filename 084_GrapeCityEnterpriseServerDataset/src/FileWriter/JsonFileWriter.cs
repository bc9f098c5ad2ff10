using System.IO;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Grapecity.Enterprise.Server.Dataset.FileWriter
{
    /// <summary>
    /// Writes the rows as a JSON array of objects keyed by column name.
    /// </summary>
    public class JsonFileWriter : IFileWriter
    {
        public async Task WriteFileAsync(Stream stream, FileContent datasetDatam, ExportAdvancedSetting advancedSetting)
        {
            using (var writer = new StreamWriter(stream, new UTF8Encoding(false), 4096, leaveOpen: true))
            using (var json = new JsonTextWriter(writer) { CloseOutput = false })
            {
                await json.WriteStartArrayAsync();
                foreach (var row in datasetDatam.Rows)
                {
                    await json.WriteStartObjectAsync();
                    for (var i = 0; i < datasetDatam.Cols.Count && i < row.Count; i++)
                    {
                        await json.WritePropertyNameAsync(datasetDatam.Cols[i].Name);
                        await json.WriteValueAsync(row[i]);
                    }
                    await json.WriteEndObjectAsync();
                }
                await json.WriteEndArrayAsync();
                await json.FlushAsync();
            }
        }
    }
}
