/*
 * Turns analysis result data into JSON text and back. Serialize copies every column of the
 * incoming result into a private nested type that Newtonsoft.Json can write. Deserialize reads
 * that same shape back, and the nested type is itself the IAnalysisResultData the caller receives.
 */
namespace Grapecity.Enterprise.Server.Dataset.Analyzer.Shared;

using GrapeCity.Enterprise.AnalysisService.Facade;
using Newtonsoft.Json;

internal class AnalysisResultDataSerializer
{
    public static string Serialize(IAnalysisResultData? result)
    {
        // A null result becomes an empty string, and Deserialize maps null or empty text back to
        // null, so the absent case round-trips.
        if (result == null)
            return string.Empty;
        var jsonData = new JsonSerializableAnalysisResultData(result);
        return jsonData.Serialize();
    }

    public static IAnalysisResultData? Deserialize(string jsonText)
    {
        if (string.IsNullOrEmpty(jsonText))
            return null;
        return JsonConvert.DeserializeObject<JsonSerializableAnalysisResultData>(jsonText);
    }

    private class JsonSerializableAnalysisResultData : IAnalysisResultData
    {
        /// <summary>
        /// Written to JSON but ignored when reading, since it has no setter; after deserializing it
        /// follows the restored column list.
        /// </summary>
        public int ColumnCount => ColumnDataCollection.Count;

        public List<JsonSerializableAnalysisResultSingleColumn> ColumnDataCollection { get; set; } = [];

        /// <summary>
        /// The parameterless constructors here let Newtonsoft.Json create instances before filling
        /// the settable lists.
        /// </summary>
        public JsonSerializableAnalysisResultData()
        {

        }
        public JsonSerializableAnalysisResultData(IAnalysisResultData analysisResultData)
        {
            for (var columnIndex = 0; columnIndex < analysisResultData.ColumnCount; columnIndex++)
            {
                ColumnDataCollection.Add(new JsonSerializableAnalysisResultSingleColumn(analysisResultData.GetColumnData(columnIndex)));
            }
        }

        public IReadOnlyList<object> GetColumnData(int columnIndex)
        {
            return ColumnDataCollection[columnIndex].DataColumn;
        }

        public string Serialize() => JsonConvert.SerializeObject(this);
    }

    private class JsonSerializableAnalysisResultSingleColumn
    {
        public List<object> DataColumn { get; set; }

        public JsonSerializableAnalysisResultSingleColumn()
        { }

        public JsonSerializableAnalysisResultSingleColumn(IReadOnlyList<object> readOnlyList)
        {
            // The spread builds a new list, so the stored column does not follow later changes to
            // the source list.
            DataColumn = [.. readOnlyList];
        }
    }
}
