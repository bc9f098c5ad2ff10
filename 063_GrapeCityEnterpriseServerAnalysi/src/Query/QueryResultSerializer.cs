/*
 * Converts an IQueryResult to and from JSON of the form {"$names": [...], "$types": [...],
 * "$rows": [[...], ...]}, which QueryEndpointCache uses to store results in Redis. Both directions
 * register the private QueryResultConverter. Its WriteJson emits names, then types, then rows, and
 * its ReadJson relies on that order, because it needs the types before any row to read each cell
 * back as its column's type.
 */
using System;
using System.Collections.Generic;
using GrapeCity.Enterprise.Query.Interface;
using Newtonsoft.Json;

namespace GrapeCity.Enterprise.Server.AnalysisModel.Query
{
    internal static class QueryResultSerializer
    {
        public static IQueryResult Deserialize(string content)
        {
            return JsonConvert.DeserializeObject<IQueryResult>(
                content,
                new JsonSerializerSettings
                {
                    Converters = new List<JsonConverter> { new QueryResultConverter() }
                });
        }

        public static string Serialize(IQueryResult queryResult)
        {
            return JsonConvert.SerializeObject(
                queryResult,
                new JsonSerializerSettings
                {
                    Converters = new List<JsonConverter> { new QueryResultConverter() }
                });
        }

        private class QueryResultConverter : JsonConverter
        {
            /// <summary>
            /// Matches IQueryResult and any type implementing it, so deserializing straight to the
            /// interface reaches ReadJson.
            /// </summary>
            public override bool CanConvert(Type objectType) => typeof(IQueryResult).IsAssignableFrom(objectType);

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                string[] names = null;
                Type[] dataTypes = null;
                var rows = new List<object[]>();
                // Walks the object token by token. Property names route the names and types arrays
                // to the serializer, and each inner array met afterwards is read as a row.
                if (reader.TokenType == JsonToken.StartObject)
                {
                    while (reader.Read())
                    {
                        if (reader.TokenType == JsonToken.PropertyName)
                        {
                            if ("$names".Equals(reader.Value))
                            {
                                _ = reader.Read();
                                // Deserialize consumes the whole array, so the loop's next Read
                                // lands on the following property name.
                                names = serializer.Deserialize<string[]>(reader);
                            }
                            else if ("$types".Equals(reader.Value))
                            {
                                _ = reader.Read();
                                dataTypes = serializer.Deserialize<Type[]>(reader);
                            }
                            else if ("$rows".Equals(reader.Value))
                            {
                                // Moves onto the start of the outer rows array. The loop's next
                                // Read then reaches the first row's start, or the end of an empty
                                // rows array.
                                _ = reader.Read();
                                // cannot handle the Newtonsoft.Json.JsonException error here, see details in NET-33416
                                // so we load all data at once without lazy load
                            }
                            else
                            {
                            }
                        }
                        else if (reader.TokenType == JsonToken.StartArray)
                        {
                            // Reads exactly one value per column, then one more Read steps onto
                            // the row's closing bracket. A null token stays null, so a DBNull that
                            // was written out comes back as null.
                            var row = new object[dataTypes.Length];
                            for (int i = 0; i < dataTypes.Length; i++)
                            {
                                _ = reader.Read();
                                object value;
                                if (reader.TokenType == JsonToken.Null)
                                {
                                    value = null;
                                }
                                else
                                {
                                    // Reading with the column type restores it: a 5 in an Int32
                                    // column comes back as int, not the long that untyped JSON
                                    // reading gives.
                                    value = serializer.Deserialize(reader, dataTypes[i]);
                                }
                                row[i] = value;
                            }
                            rows.Add(row);
                            _ = reader.Read();
                        }
                        else
                        {
                        }
                    }
                    // With no rows, a missing $names or $types makes the QueryResult constructor
                    // throw.
                    return new QueryResult(names, dataTypes, rows);
                }
                if (reader.TokenType == JsonToken.Null)
                {
                    return null;
                }
                // Anything else that is not an object is handed back to the serializer as-is.
                return serializer.Deserialize(reader, objectType);
            }

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                if (value is IQueryResult queryResult)
                {
                    // Rows are enumerated once while writing, and each row must have at least as
                    // many entries as there are columns.
                    var columnCount = queryResult.Columns.Length;
                    var types = new Type[columnCount];
                    var names = new string[columnCount];
                    for (int i = 0; i < columnCount; i++)
                    {
                        var type = queryResult.Columns[i].Item2;
                        types[i] = type;
                        var name = queryResult.Columns[i].Item1;
                        names[i] = name;
                    }

                    writer.WriteStartObject();
                    writer.WritePropertyName("$names");
                    serializer.Serialize(writer, names);

                    writer.WritePropertyName("$types");
                    serializer.Serialize(writer, types);

                    writer.WritePropertyName("$rows");
                    writer.WriteStartArray();
                    foreach (var row in queryResult.Rows)
                    {
                        writer.WriteStartArray();
                        for (int j = 0; j < columnCount; j++)
                        {
                            var current = row[j];
                            // DBNull values from a data reader are written as JSON null, the same
                            // as real nulls.
                            if (current is null || current is DBNull)
                            {
                                writer.WriteNull();
                            }
                            else
                            {
                                serializer.Serialize(writer, current, types[j]);
                            }
                        }
                        writer.WriteEndArray();
                    }
                    writer.WriteEndArray();
                    writer.WriteEndObject();
                    return;
                }
                // Anything that is not an IQueryResult is written by the serializer's default
                // handling.
                serializer.Serialize(writer, value);
            }
        }
    }
}
