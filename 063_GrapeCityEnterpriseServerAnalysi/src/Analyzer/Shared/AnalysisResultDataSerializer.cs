/*
 * Turns analysis result data into JSON text and back, so results can be stored as strings.
 * Serialize copies each column into a list inside a private wrapper and hands it to
 * Newtonsoft.Json. Deserialize reads the same wrapper, which itself implements
 * IAnalysisResultData, so callers get column access without further conversion. Null and empty map
 * to each other: null serializes to an empty string, and null or empty text deserializes to null.
 */
using GrapeCity.Enterprise.AnalysisService.Facade;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace GrapeCity.Enterprise.Server.AnalysisModel.Analyzer.Shared
{
    /// <summary>
    /// Specifications for the Json structure of the serialized content are as follows:
    /// <code>
    /// {
    ///     ColumnDataCollection = [
    ///         {
    ///             DataColumn = [
    ///                 // ......
    ///             ]
    ///         },
    ///         {
    ///             DataColumn = [
    ///                 // ......
    ///             ]
    ///         },
    ///         // ......
    ///     ]
    /// }
    /// </code>
    /// </summary>
    class AnalysisResultDataSerializer
    {
        public static string Serialize(IAnalysisResultData result)
        {
            if (result is null)
            {
                return string.Empty;
            }
            var serializableResult = new JsonSerializableAnalysisResultData(result);
            return serializableResult.Serialize();
        }

        public static IAnalysisResultData Deserialize(string jsonText)
        {
            if (string.IsNullOrEmpty(jsonText))
            {
                return null;
            }
            // Values in the object lists come back as whatever Newtonsoft produces for untyped
            // JSON values, so an int column, for instance, returns as long values.
            var result = Newtonsoft.Json.JsonConvert.DeserializeObject<JsonSerializableAnalysisResultData>(jsonText);
            return result;
        }

        private class JsonSerializableAnalysisResultData : IAnalysisResultData
        {
            /// <summary>
            /// Newtonsoft uses this parameterless constructor when reading, then fills the settable
            /// collection property from the JSON.
            /// </summary>
            public JsonSerializableAnalysisResultData()
            {

            }

            public JsonSerializableAnalysisResultData(IAnalysisResultData analysisResultData)
            {
                for (int i = 0; i < analysisResultData.ColumnCount; i++)
                {
                    // Each column is copied into a new list in index order, so a column's position
                    // in the JSON array equals its column index.
                    ColumnDataCollection.Add(new JsonSerializableAnalysisResultSingleColumn(analysisResultData.GetColumnData(i)));
                }
            }

            public List<JsonSerializableAnalysisResultSingleColumn> ColumnDataCollection { get; set; } = new List<JsonSerializableAnalysisResultSingleColumn>();

            public int ColumnCount => ColumnDataCollection.Count;

            public IReadOnlyList<object> GetColumnData(int columnIndex)
            {
                return ColumnDataCollection[columnIndex].DataColumn;
            }

            public string Serialize() => Newtonsoft.Json.JsonConvert.SerializeObject(this);
        }

        private class JsonSerializableAnalysisResultSingleColumn
        {
            /// <summary>
            /// Used by Newtonsoft when reading; DataColumn is then set from the JSON array.
            /// </summary>
            public JsonSerializableAnalysisResultSingleColumn()
            {

            }

            public JsonSerializableAnalysisResultSingleColumn(IReadOnlyList<object> readOnlyList)
            {
                DataColumn = new List<object>(readOnlyList);
            }

            public List<object> DataColumn { get; set; }
        }
    }
}
