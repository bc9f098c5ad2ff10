// Stand-in for the maker's data engine types that the reporting engine hands out
// (GrapeCity.Enterprise.Data.DataEngine: data trees, sort directions; variants are 118's).
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace GrapeCity.Enterprise.Data.DataEngine
{
    /// <summary>
    /// The result tree of a report run: scopes holding data regions (lists, tablixes).
    /// </summary>
    public static class DataTree<T>
    {
        public class Snapshot
        {
            public Scope Data { get; set; } = new Scope();
        }

        public class Scope
        {
            public IList<DataRegion> Regions { get; set; } = new List<DataRegion>();

            public T[] Values { get; set; } = Array.Empty<T>();
        }

        public abstract class DataRegion
        {
            public Scope Scope { get; set; } = new Scope();
        }

        public class List : DataRegion
        {
            public IList<Scope> Groups { get; set; } = new List<Scope>();
        }

        public class Row
        {
            public T[] Cells { get; set; } = Array.Empty<T>();
        }

        public class Tablix : DataRegion
        {
            public IList<Row> Body { get; set; } = new List<Row>();
        }
    }
}

namespace GrapeCity.Enterprise.Data.DataEngine.Def
{
    public enum SortDirection
    {
        Ascending,
        Descending
    }
}

namespace GrapeCity.Enterprise.Data.DataEngine.DataProcessing
{
    using GrapeCity.Enterprise.Data.Expressions.Evaluation;

    public static class VariantExtensions
    {
        /// <summary>
        /// The plain value a variant carries (null for the empty variant).
        /// </summary>
        public static object ToObject(this Variant variant) => variant?.Value;
    }

    /// <summary>
    /// Reads a JSON scalar as a variant.
    /// </summary>
    internal sealed class VariantJsonConverter : JsonConverter<Variant>
    {
        public override Variant Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            switch (reader.TokenType)
            {
                case JsonTokenType.String:
                    return Variant.FromObject(reader.TryGetDateTime(out var date) ? date : reader.GetString());
                case JsonTokenType.Number:
                    return Variant.FromObject(reader.TryGetInt64(out var l) ? l : reader.GetDouble());
                case JsonTokenType.True:
                case JsonTokenType.False:
                    return Variant.FromObject(reader.GetBoolean());
                case JsonTokenType.Null:
                    return Variant.Null;
                default:
                    using (var doc = JsonDocument.ParseValue(ref reader))
                    {
                        return Variant.FromObject(doc.RootElement.Clone());
                    }
            }
        }

        public override void Write(Utf8JsonWriter writer, Variant value, JsonSerializerOptions options)
        {
            JsonSerializer.Serialize(writer, value?.Value, options);
        }
    }
}

namespace GrapeCity.ActiveReports.Rendering
{
    using System.IO;
    using GrapeCity.ActiveReports.Core.Rendering.Data;
    using GrapeCity.Enterprise.Data.DataEngine.DataProcessing;
    using GrapeCity.Enterprise.Data.Expressions.Evaluation;

    /// <summary>
    /// A saved report run (snapshot.json): the definition it ran with and its parameter values.
    /// The engine's data part needs the engine and is not read (Data stays null, so the data is
    /// queried again).
    /// </summary>
    public class ReportSnapshot
    {
        public string Template { get; set; }

        public Dictionary<string, List<ReportParameterInfo<Variant>>> Parameters { get; set; } = new Dictionary<string, List<ReportParameterInfo<Variant>>>();

        [JsonIgnore]
        public ReportDataSnapshot Data { get; set; }

        public static ReportSnapshot Load(Stream stream)
        {
            return JsonSerializer.Deserialize<ReportSnapshot>(stream, new JsonSerializerOptions { PropertyNameCaseInsensitive = true, Converters = { new VariantJsonConverter() } });
        }
    }
}
