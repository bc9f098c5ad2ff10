/*
 * Tracks, for each entity in a data load, the largest value seen in every comparable attribute,
 * and keeps that record between runs as JSON so a later load can fetch only newer rows. A run is
 * expected to call DecodePreviousValues for each stored record first, then
 * SupportIncrementalUpdate and GenerateRemoteQueryWhereClause to build the remote filter.
 * StartStatistics then opens the current record, WalkThrough folds in each fetched row, and
 * EncodeCurrentValues writes the result for the next run. Previous records, current records and
 * row counts are kept in per-instance dictionaries keyed by entity id, and EntityRecordSerializer
 * handles the JSON form.
 */
using GrapeCity.Enterprise.Analysis.Modeling.Abstractions;
using GrapeCity.Enterprise.AnalysisModel.Provider.Facade;
using GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Helpers;
using GrapeCity.Enterprise.MonetDb.Cluster.FunctionalitiesExtensions;
using Newtonsoft.Json;
using Serilog;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using static GrapeCity.Enterprise.MonetDb.Cluster.FunctionalitiesExtensions.HelperExtensions;

namespace GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Features
{
    internal class DataStatisticsFeature : IDataStatisticsFeature
    {
        /// <summary>
        /// A null list gives an empty settings map. A list holding two settings with the same
        /// EntityId makes ToDictionary throw.
        /// </summary>
        public DataStatisticsFeature(IReadOnlyList<IIncrementalEntity> incrementalEntities)
        {
            _incrementalEntities = incrementalEntities?.ToDictionary(p => p.EntityId) ?? new();
            _notCompatibleEntities = new();
            _previousRecords = new();
            _currentRecords = new();
            _previousRowCounts = new();
            _logger = Log.ForContext<DataStatisticsFeature>();
        }

        /// <summary>
        /// Loads the record stored by an earlier run. Any failure, including bad JSON or decoding
        /// the same entity twice (Dictionary.Add throws on that), is rethrown wrapped with the
        /// entity name and the content.
        /// </summary>
        public void DecodePreviousValues(IEntity entity, string content)
        {
            try
            {
                _logger.Debug("[DataStatisticsFeature] decode entity '{name}' record from: {content}", entity.Name, content);
                EntityRecord record = EntityRecordSerializer.Deserialize(content);
                // Keyed by attribute id, so a stored record that repeats an id throws here and
                // ends up in the wrapped decode error.
                Dictionary<string, (string, Type)> storedMap = record.Attributes.ToDictionary(p => p.Item1);

                // Only the attribute ids are compared here, not their types. A type change is
                // handled per attribute later, in StartStatistics.
                if (entity.Attributes.Count != record.Attributes.Length
                    || entity.Attributes.Any(attr => !storedMap.ContainsKey(attr.Id)))
                {
                    _logger.Warning("[DataStatisticsFeature] previous record of entity '{name}' is not compatible with current attributes", entity.Name);
                    _notCompatibleEntities.Add(entity.Id);
                }
                else
                {
                    // A record is stored only when it matches, so every entry in _previousRecords
                    // has exactly the entity's attribute ids.
                    _previousRecords.Add(entity.Id, record);
                }
            }
            catch (Exception ex)
            {
                throw Exceptions.FailedDecodeEntityStatus(entity.Name, content, ex);
            }
        }

        /// <summary>
        /// Only works after StartStatistics has created the current record for this entity.
        /// </summary>
        public string EncodeCurrentValues(IEntity entity)
        {
            if (!_currentRecords.TryGetValue(entity.Id, out var record))
            {
                throw Exceptions.EntityRecordNotFound(entity.Name);
            }

            try
            {
                string res = EntityRecordSerializer.Serialize(record);
                _logger.Debug("[DataStatisticsFeature] encode entity '{name}' record to: {content}", entity.Name, res);
                return res;
            }
            catch (Exception ex)
            {
                throw Exceptions.FailedEncodeEntityStatus(entity.Name, ex);
            }
        }

        public string GenerateRemoteQueryWhereClause(IEntity entity, IDataSourceUtility dsUtil, out (string, object)[] parameters)
        {
            // The out value has to be set on every path, including the early null return.
            parameters = null;

            if (!SupportIncrementalUpdate(entity))
            {
                return null;
            }

            // These indexers cannot miss here, because SupportIncrementalUpdate has just confirmed
            // that both entries exist.
            EntityRecord record = _previousRecords[entity.Id];
            IIncrementalEntity setting = _incrementalEntities[entity.Id];
            IAttribute attr = entity.Attributes.FirstOrDefault(attr => attr.Id == setting.AttributeId);
            string binding = attr.Binding;
            string clause = $"where {binding} > @parameter";

            // The comparison is strictly greater, so rows equal to the stored maximum are not
            // fetched again.
            parameters = new[] { ("@parameter", record.FindValue(attr.Id)) };
            _logger.Debug("[DataStatisticsFeature] generate where clause {clause} with parameter value {value} on entity '{name}'", clause, parameters[0].Item2, entity.Name);
            return clause;
        }

        /// <summary>
        /// The checks short-circuit in order: the record must be compatible, a setting must exist,
        /// a previous record must exist, and that record must hold a non-null value for the
        /// setting's attribute. FindValue throws if the attribute id is not in the record.
        /// </summary>
        public bool SupportIncrementalUpdate(IEntity entity)
        {
            return !_notCompatibleEntities.Contains(entity.Id)
                && _incrementalEntities.TryGetValue(entity.Id, out var incrementalEntity)
                && _previousRecords.TryGetValue(entity.Id, out var record)
                && !record.FindValue(incrementalEntity.AttributeId).IsNull();
        }

        public bool ExistIncrementalUpdateSetting(IEntity entity)
        {
            return _incrementalEntities.ContainsKey(entity.Id);
        }

        /// <summary>
        /// Folds one fetched row into the current record. values is read by position in the
        /// attribute order given to StartStatistics, so it must not be longer than that.
        /// </summary>
        public void WalkThrough(IEntity entity, object[] values)
        {
            if (!_currentRecords.TryGetValue(entity.Id, out var record))
            {
                throw new ArgumentException($"Entity '{entity.Name}' does not belong to the record");
            }

            for (int i = 0; i < values.Length; i++)
            {
                record.CompareAndReplace(i, values[i]);
            }
        }

        /// <summary>
        /// Stores the row count from the previous run. Setting it again for the same entity
        /// replaces the earlier value.
        /// </summary>
        public void SetPreviousRowNo(IEntity entity, long rowNo)
        {
            _previousRowCounts[entity.Id] = rowNo;
        }

        /// <summary>
        /// Returns the next row number after the stored count, for example 100 gives 101. It
        /// returns null when no count was set for the entity.
        /// </summary>
        public long? GetCurrentRowNo(IEntity entity)
        {
            if (!_previousRowCounts.TryGetValue(entity.Id, out var count))
            {
                return default;
            }

            return count + 1;
        }

        /// <summary>
        /// Creates the current record in the entity's attribute order. dataTypes[i] must describe
        /// entity.Attributes[i], and an existing current record is replaced.
        /// </summary>
        public void StartStatistics(IEntity entity, Type[] dataTypes)
        {
            if (entity == null)
            {
                throw new ArgumentNullException(nameof(entity));
            }

            if (entity.Attributes == null)
            {
                throw new ArgumentNullException(nameof(entity.Attributes));
            }

            if (dataTypes == null)
            {
                throw new ArgumentNullException(nameof(dataTypes));
            }

            if (entity.Attributes.Count != dataTypes.Length)
            {
                throw new ArgumentException("The lengths of Attributes and dataTypes are inconsistent");
            }

            // Without a previous record, the current record starts with every value null.
            object[] values = new object[dataTypes.Length];

            if (_previousRecords.TryGetValue(entity.Id, out var record))
            {
                // SortValues reorders the stored values into the current attribute order. A stored
                // value is kept only when its stored type equals the new type, and otherwise it
                // becomes null so no value of the old type is compared later.
                values = record.SortValues(entity.Attributes.Select(p => p.Id))
                               .Select((p, i) =>
                               {
                                   if (p.Item2 == dataTypes[i])
                                   {
                                       return p.Item1;
                                   }

                                   // The warning is written only when the Debug level is enabled.
                                   if (_logger.IsEnabled(Serilog.Events.LogEventLevel.Debug))
                                   {
                                       _logger.Warning("[DataStatisticsFeature] The data type of attribute '{attr}' on entity '{entity}' has been changed from {from} to {to}, and previous value {value} will be ignored.",
                                                       entity.Attributes[i].Name, entity.Name, p.Item2, dataTypes[i], p.Item1);
                                   }

                                   return null;
                               })
                               .ToArray();
            }

            _currentRecords[entity.Id] = new EntityRecord(entity.Attributes.Select(p => p.Id).ToArray(), dataTypes, values);
        }

        /// <summary>
        /// Incremental-update settings keyed by entity id.
        /// </summary>
        private readonly Dictionary<string, IIncrementalEntity> _incrementalEntities;
        /// <summary>
        /// Ids of entities whose stored record has a different attribute set. These are never
        /// updated incrementally.
        /// </summary>
        private readonly HashSet<string> _notCompatibleEntities;
        /// <summary>
        /// Decoded records from the previous run, kept only for compatible entities.
        /// </summary>
        private readonly Dictionary<string, EntityRecord> _previousRecords;
        /// <summary>
        /// Records built during this run by StartStatistics and WalkThrough.
        /// </summary>
        private readonly Dictionary<string, EntityRecord> _currentRecords;
        /// <summary>
        /// Row counts from the previous run, set through SetPreviousRowNo.
        /// </summary>
        private readonly Dictionary<string, long> _previousRowCounts;
        private readonly ILogger _logger;

        /// <summary>
        /// Holds one value per attribute, in the same positions as Attributes. For comparable types
        /// that value is the running maximum.
        /// </summary>
        private class EntityRecord
        {
            public EntityRecord(string[] attrs, Type[] types, object[] values)
            {
                if (attrs == null)
                {
                    throw new ArgumentNullException(nameof(attrs));
                }

                if (types == null)
                {
                    throw new ArgumentNullException(nameof(types));
                }

                if (attrs.Length != types.Length)
                {
                    throw new ArgumentException("The lengths of attrs and types are inconsistent");
                }

                // Pairs each id with the type at the same position. Both arrays must have the same
                // length, which is checked above.
                Attributes = attrs.Select((id, i) => (id, types[i])).ToArray();
                // The given array is stored itself, not copied, so later changes through
                // CompareAndReplace write into it.
                Values = values;
                _index = new();
                // Maps each column position to whether its type implements IComparable. For
                // example, int, string and DateTime do, so their maximum can be tracked.
                _canCompareTo = types.Select((t, i) => (typeof(IComparable).IsAssignableFrom(t), i)).ToDictionary(p => p.i, p => p.Item1);
            }

            public (string, Type)[] Attributes { get; }
            public object[] Values { get; }

            /// <summary>
            /// Finds the position of the id by a linear scan on first use, then caches it in
            /// _index. An unknown id throws ArgumentException.
            /// </summary>
            public object FindValue(string attrId)
            {
                if (!_index.TryGetValue(attrId, out var index))
                {
                    index = -1;

                    int idx = 0;
                    foreach (var (id, _) in Attributes)
                    {
                        if (id == attrId)
                        {
                            index = idx;
                            break;
                        }

                        idx++;
                    }

                    if (index == -1)
                    {
                        throw new ArgumentException($"Attribute '{attrId}' does not belong to the record");
                    }

                    _index[attrId] = index;
                }

                return Values[index];
            }

            /// <summary>
            /// Returns each value with its stored type, in the order of the given ids. An id that
            /// is not in the record throws KeyNotFoundException from the lookup table.
            /// </summary>
            public (object, Type)[] SortValues(IEnumerable<string> attributes)
            {
                Dictionary<string, int> lut = Attributes.Select((tuple, index) => (tuple.Item1, index)).ToDictionary(x => x.Item1, x => x.index);

                List<(object, Type)> res = new();

                foreach (string id in attributes)
                {
                    int index = lut[id];
                    res.Add((Values[index], Attributes[index].Item2));
                }

                return res.ToArray();
            }

            /// <summary>
            /// Keeps the larger of the old and new value for a comparable column, and a null on
            /// either side yields the other one. For example, old 5 with new 3 keeps 5, and old 5
            /// with new 7 stores 7. For a column that is not comparable newVal stays null, so that
            /// slot ends up null.
            /// </summary>
            public void CompareAndReplace(int index, object value)
            {
                object oldVal = Values[index];
                object newVal = null;

                if (_canCompareTo.TryGetValue(index, out var canCompare) && canCompare)
                {
                    if (!oldVal.IsNull())
                    {
                        if (!value.IsNull())
                        {
                            // A tie, where CompareTo returns 0, takes the incoming value.
                            if (((IComparable)oldVal).CompareTo(value) > 0)
                            {
                                newVal = oldVal;
                            }
                            else
                            {
                                newVal = value;
                            }
                        }
                        else
                        {
                            newVal = oldVal;
                        }
                    }
                    else
                    {
                        newVal = value;
                    }
                }

                // Writes only when the value actually changes. Equals is the static object.Equals,
                // so two nulls count as equal.
                if (!Equals(oldVal, newVal))
                {
                    Values[index] = newVal;
                }
            }

            private readonly Dictionary<string, int> _index;
            private readonly Dictionary<int, bool> _canCompareTo;
        }

        /// <summary>
        /// Reads and writes the JSON form {"$attrs": [...], "$types": [...], "$values": [...]},
        /// with the three arrays in matching positions.
        /// </summary>
        private static class EntityRecordSerializer
        {
            public static EntityRecord Deserialize(string content)
            {
                return JsonConvert.DeserializeObject<EntityRecord>(content, new JsonSerializerSettings() { Converters = new List<JsonConverter>() { new EntityRecordConverter() } });
            }

            public static string Serialize(EntityRecord queryResult)
            {
                return JsonConvert.SerializeObject(queryResult, new JsonSerializerSettings() { Converters = new List<JsonConverter>() { new EntityRecordConverter() } });
            }

            private class EntityRecordConverter : JsonConverter
            {
                public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
                {
                    if (value is EntityRecord record)
                    {
                        int length = record.Attributes.Length;

                        string[] types = new string[length];
                        string[] attrs = new string[length];

                        for (int i = 0; i < length; i++)
                        {
                            Type type = record.Attributes[i].Item2;

                            types[i] = type.FullName;

                            string attr = record.Attributes[i].Item1;
                            attrs[i] = attr;
                        }

                        writer.WriteStartObject();

                        writer.WritePropertyName("$attrs");
                        serializer.Serialize(writer, attrs);

                        writer.WritePropertyName("$types");
                        serializer.Serialize(writer, types);

                        writer.WritePropertyName("$values");

                        writer.WriteStartArray();
                        for (int i = 0; i < length; i++)
                        {
                            object current = record.Values[i];

                            // Both null and DBNull are written as JSON null and read back as null.
                            if (current == null || current is DBNull)
                            {
                                writer.WriteNull();
                            }
                            else
                            {
                                Type type = record.Attributes[i].Item2;

                                // DateTime is written as "ticks_Kind", for example
                                // "638000000000000000_Utc", so that both the Kind and the full
                                // tick precision come back on reading.
                                if (type == typeof(DateTime))
                                {
                                    DateTime time = (DateTime)current;
                                    current = $"{time.Ticks}_{time.Kind}";
                                    type = typeof(string);
                                }
                                else if (type == typeof(DateTimeOffset))
                                {
                                    // DateTimeOffset is stored as UTC ticks only. The original
                                    // offset is lost, and reading rebuilds the value with a zero
                                    // offset.
                                    current = ((DateTimeOffset)current).UtcTicks;
                                    type = typeof(long);
                                }

                                // Serializing with the declared type, or the substituted string or
                                // long, keeps the written form in step with what ReadJson expects.
                                serializer.Serialize(writer, current, type);
                            }
                        }
                        writer.WriteEndArray();

                        writer.WriteEndObject();
                    }
                    else
                    {
                        serializer.Serialize(writer, value);
                    }
                }

                /// <summary>
                /// Reads the three properties in whatever order they appear, with one rule:
                /// "$types" must come before "$values", because the length and the conversion of
                /// each value come from the types. WriteJson writes them in that order.
                /// </summary>
                public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
                {
                    if (reader.TokenType != JsonToken.StartObject)
                    {
                        return serializer.Deserialize(reader, objectType);
                    }

                    string[] attrs = null;
                    Type[] types = null;
                    object[] values = null;
                    while (reader.Read())
                    {
                        if (reader.TokenType == JsonToken.PropertyName)
                        {
                            // reader.Read moves onto the array token, and Deserialize then
                            // consumes the whole array. Because of that, the StartArray check
                            // below only ever meets the "$values" array.
                            if ("$attrs".Equals(reader.Value))
                            {
                                reader.Read();
                                attrs = serializer.Deserialize<string[]>(reader);
                            }
                            else if ("$types".Equals(reader.Value))
                            {
                                reader.Read();
                                // Type names are resolved by Type.GetType after dropping
                                // everything from the first comma onward.
                                types = serializer.Deserialize<string[]>(reader)
                                                  .Select(t => Type.GetType(ParseTypeName(t)))
                                                  .ToArray();
                            }

                            continue;
                        }

                        if (reader.TokenType != JsonToken.StartArray)
                        {
                            continue;
                        }

                        // The number of values read is taken from types, not from the JSON array.
                        int length = types.Length;
                        values = new object[length];
                        for (int i = 0; i < length; i++)
                        {
                            reader.Read();

                            object value;

                            if (reader.TokenType == JsonToken.Null)
                            {
                                value = null;
                            }
                            else
                            {
                                Type type = types[i];

                                if (type == typeof(DateTime))
                                {
                                    string[] parts = serializer.Deserialize<string>(reader).Split('_');

                                    DateTimeKind kind = DateTimeKind.Unspecified;
                                    // The kind text is matched without regard to case.
                                    // "Unspecified", an unknown text or a missing suffix all give
                                    // DateTimeKind.Unspecified.
                                    switch (parts.Length > 1 ? parts[1].ToLower() : null)
                                    {
                                        case "utc":
                                            kind = DateTimeKind.Utc;
                                            break;

                                        case "local":
                                            kind = DateTimeKind.Local;
                                            break;
                                    }
                                    value = new DateTime(Convert.ToInt64(parts[0]), kind);
                                }
                                else if (type == typeof(DateTimeOffset))
                                {
                                    long ticks = serializer.Deserialize<long>(reader);
                                    value = new DateTimeOffset(ticks, TimeSpan.Zero);
                                }
                                else
                                {
                                    value = serializer.Deserialize(reader, type);
                                }
                            }

                            values[i] = value;
                        }
                    }

                    return new EntityRecord(attrs, types, values);
                }

                /// <summary>
                /// Matches EntityRecord and any type derived from it.
                /// </summary>
                public override bool CanConvert(Type objectType)
                {
                    return typeof(EntityRecord).IsAssignableFrom(objectType);
                }

                /// <summary>
                /// Keeps only the part before the first comma, which drops assembly details from a
                /// type name, and trims spaces. A null or empty name throws.
                /// </summary>
                private string ParseTypeName(string name)
                {
                    if (String.IsNullOrEmpty(name))
                    {
                        throw new ArgumentNullException(nameof(name));
                    }

                    return name.Split(',')
                               .First()
                               .Trim();
                }
            }
        }
    }
}
