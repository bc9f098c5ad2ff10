/*
 * Converts an IDataAnalysisModel to and from JSON through a private set of plain, id-based
 * classes. On writing, CreateShadowModel flattens the object graph: relations and security filters
 * store attribute ids instead of attribute objects, data sources become JObjects, and enums are
 * written by name. On reading, ConvertFromShadowModel rebuilds the graph in a fixed order,
 * entities and attributes before relations and filters. It resolves each id back to an attribute
 * object and throws IntegrityValidationException when one cannot be found. Serialize and
 * Deserialize always run ValidateIntegrity, the JObject pair does so only when asked, and
 * DeepClone uses that pair without validation.
 */
using GrapeCity.Enterprise.Analysis.Modeling.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Internal;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.Enterprise.Analysis.Modeling.Serialization
{
    public static class DataAnalysisModelSerializer
    {
        public static string Serialize(IDataAnalysisModel dataAnalysisModel)
        {
            dataAnalysisModel.ValidateIntegrity();

            var model = CreateShadowModel(dataAnalysisModel);

            var settings = new JsonSerializerSettings();
            // StringEnumConverter writes enum values as their member names instead of numbers;
            // Json.NET parses such names back into enums when reading.
            settings.Converters.Add(new StringEnumConverter());
            var jsonText = JsonConvert.SerializeObject(model, settings);

            return jsonText;
        }

        /// <summary>
        /// A copy of the model that shares no objects with it, made by a round trip through JSON.
        /// </summary>
        public static IDataAnalysisModel DeepClone(IDataAnalysisModel dataAnalysisModel)
        {
            // Both halves run with needValidate at its default of false, so a model that fails
            // ValidateIntegrity can still be cloned. However, FromJObject still throws if a
            // relation or filter names an attribute id that FindAttribute cannot resolve among the
            // entities.
            return dataAnalysisModel == null ? null : FromJObject(ToJObject(dataAnalysisModel));
        }

        public static IDataAnalysisModel Deserialize(string jsonText)
        {
            // The shadow classes also accept the local_packets and ConnectionInfo aliases, so JSON
            // using those names is read here as well.
            var shadowModel = JsonConvert.DeserializeObject<SerializationModel>(jsonText);
            var model = ConvertFromShadowModel(shadowModel);
            // Validation runs on the fully rebuilt graph. Any unresolvable attribute ids have
            // already thrown inside ConvertFromShadowModel before this point.
            model.ValidateIntegrity();
            return model;
        }

        /// <summary>
        /// Performs the same flattening as Serialize but stops at a JObject. Here validation is
        /// opt-in, unlike Serialize, which always validates.
        /// </summary>
        public static JObject ToJObject(IDataAnalysisModel dataAnalysisModel, bool needValidate = false)
        {
            if (needValidate)
            {
                dataAnalysisModel.ValidateIntegrity();
            }

            var model = CreateShadowModel(dataAnalysisModel);

            var jsonSerializer = new JsonSerializer();
            jsonSerializer.Converters.Add(new StringEnumConverter());
 
            // The StringEnumConverter is attached to this serializer instance because
            // JObject.FromObject uses only the serializer it is given.
            var jobject = JObject.FromObject(model, jsonSerializer);

            return jobject;
        }

        public static IDataAnalysisModel FromJObject(JObject jObject, bool needValidate = false)
        {
            var jsonSerializer = new JsonSerializer();
            jsonSerializer.Converters.Add(new StringEnumConverter());

            // Uses the same converter setup as ToJObject, so enum names written there parse back
            // here.
            var shadowModel = jObject.ToObject<SerializationModel>(jsonSerializer);
            var model = ConvertFromShadowModel(shadowModel);
            if (needValidate)
            {
                model.ValidateIntegrity();
            }
            return model;
        }

        /// <summary>
        /// Reads the live graph only through the interfaces, so any IDataAnalysisModel
        /// implementation can be written. Relations and filters are reduced to attribute ids.
        /// Example: a relation from attribute X (Id "x1") to attribute Y (Id "y1") is stored as
        /// SourceAttributes ["x1"] and TargetAttributes ["y1"], with the attributes themselves
        /// stored once under their entities.
        /// </summary>
        private static SerializationModel CreateShadowModel(IDataAnalysisModel dataAnalysisModel)
        {
            var model = new SerializationModel
            {
                Model = new SerializationModel.SModel
                {
                    Entities = dataAnalysisModel.Model.Entities.Select(e => new SerializationModel.Entity
                    {
                        Id = e.Id,
                        Name = e.Name,
                        Binding = e.Binding,
                        BindingType = e.BindingType,
                        IsHidden = e.IsHidden,
                        GeneratedName = e.GeneratedName,
                        EntityParameterCollection = e.EntityParameterCollection == null ? null : new SerializationModel.EntityParameterCollection
                        {
                            EntityParameters = e.EntityParameterCollection.EntityParameters?.Select(p => new EntityParameter
                            {
                                ParameterName = p.ParameterName,
                                LiteralValue = p.LiteralValue,
                                ValueType = p.ValueType,
                                IsMultivalued = p.IsMultivalued
                            }).ToList()
                        },
                        Attributes = e.Attributes.Select(a => new SerializationModel.Attribute
                        {
                            Id = a.Id,
                            Name = a.Name,
                            Binding = a.Binding,
                            BindingType = a.BindingType,
                            DataType = a.DataType,
                            IsNullable = a.IsNullable,
                            IsUnique = a.IsUnique,
                            CLRDataTypeName = a.CLRDataTypeName,
                            IsHidden = a.IsHidden,
                            IsDate = a.IsDate,
                            DataVizAIHint = a.DataVizAIHint,
                            GeneratedName = a.GeneratedName,
                            OriginName = a.OriginName,
                            IsContainTimeZone = a.IsContainTimeZone,
                            IsUnsupported = a.IsUnsupported
                        }).ToList()
                    }).ToList(),
                    Relations = dataAnalysisModel.Model.Relations.SafeEnumerate().Select(r => new SerializationModel.Relation
                    {
                        Id = r.Id,
                        Name = r.Name,
                        SourceAttributes = r.Sources.Select(a => a.Id).ToList(),
                        TargetAttributes = r.Targets.Select(a => a.Id).ToList(),
                        BidirectionCrossFiltering = r.BidirectionCrossFiltering,
                        IsInactive = r.IsInactive,
                        Type = r.Type
                    }).ToList(),
                    SecurityFilters = dataAnalysisModel.Model.SecurityFilters.SafeEnumerate().Select(f => new SerializationModel.SecurityFilter
                    {
                        Id = f.Id,
                        Name = f.Name,
                        SourceAttributeId = f.SourceAttribute.Id,
                        Operator = f.Operator,
                        ContextPropertyName = f.ContextPropertyName,
                        ContextType = f.ContextType
                    }).ToList(),
                },
                DataSources = dataAnalysisModel.DataSources.Select(ds => new SerializationModel.DataSource { Id = ds.Id, Type = ds.Type, UnderlyingDataSource = JObject.FromObject(ds.UnderlyingDataSource) }).ToList(),
                DataPackets = Copy<DataPacket>(dataAnalysisModel.DataPackets),
                IncrementalEntities = Copy<IncrementalEntity>(dataAnalysisModel.IncrementalEntities),
                CalculatedExpressions = Copy<CalculatedExpression>(dataAnalysisModel.CalculatedExpressions),
                Type = dataAnalysisModel.Type
            };

            return model;
        }

        /// <summary>
        /// Round-trips the items through a JArray to build fresh objects of type T, whatever
        /// concrete type the source list held. A null list stays null, and an empty list becomes an
        /// empty List&lt;T&gt;.
        /// </summary>
        private static List<T> Copy<T>(IEnumerable<object> items) => items == null ? null : JArray.FromObject(items).ToObject<List<T>>();

        private static IDataAnalysisModel ConvertFromShadowModel(SerializationModel shadowModel)
        {
            // DataPackets and IncrementalEntities fall back to empty lists when they are absent
            // from the JSON, while CalculatedExpressions keeps null.
            var ret = new DataAnalysisModel { Type = shadowModel.Type, DataPackets = shadowModel.DataPackets ?? new List<DataPacket>(), IncrementalEntities = shadowModel.IncrementalEntities ?? new List<IncrementalEntity>(), CalculatedExpressions = shadowModel.CalculatedExpressions };

            // Every OwnerModel set below refers to this one instance, which is attached to ret
            // only after all parts are filled.
            var model = new Model
            {
                Entities = new List<IEntity>(),
                Relations = new List<IRelation>(),
                SecurityFilters = new List<ISecurityFilter>()
            };

            // All entities and their attributes are built before any relation or filter, because
            // the later passes resolve attribute ids through model.FindAttribute against the
            // entities already added to this model.
            foreach (var se in (shadowModel.Model?.Entities).SafeEnumerate())
            {
                var e = new Entity
                {
                    Id = se.Id,
                    Name = se.Name,
                    Binding = se.Binding,
                    BindingType = se.BindingType,
                    OwnerModel = model,
                    IsHidden = se.IsHidden,
                    GeneratedName = se.GeneratedName,
                    Attributes = new List<IAttribute>()
                };
                // Without a parameter list in the JSON, the entity keeps the empty
                // EntityParameterCollection from its initializer. Cast reuses the deserialized
                // EntityParameter objects rather than copying them.
                if (se.EntityParameterCollection?.EntityParameters != null)
                {
                    e.EntityParameterCollection = new EntityParameterCollection
                    {
                        EntityParameters = se.EntityParameterCollection.EntityParameters.Cast<IEntityParameter>().ToList()
                    };
                }
                model.Entities.Add(e);

                foreach (var sa in se.Attributes.SafeEnumerate())
                {
                    var a = new Internal.Attribute
                    {
                        Id = sa.Id,
                        Name = sa.Name,
                        Binding = sa.Binding,
                        BindingType = sa.BindingType,
                        DataType = sa.DataType,
                        IsNullable = sa.IsNullable,
                        IsUnique = sa.IsUnique,
                        OwnerEntity = e,
                        CLRDataTypeName = sa.CLRDataTypeName,
                        IsHidden = sa.IsHidden,
                        IsDate = sa.IsDate,
                        DataVizAIHint = sa.DataVizAIHint,
                        GeneratedName = sa.GeneratedName,
                        OriginName = sa.OriginName,
                        IsContainTimeZone = sa.IsContainTimeZone,
                        IsUnsupported = sa.IsUnsupported
                    };
                    e.Attributes.Add(a);
                }
            }

            foreach (var sr in (shadowModel.Model?.Relations).SafeEnumerate())
            {
                var r = new Relation
                {
                    Id = sr.Id,
                    Name = sr.Name,
                    OwnerModel = model,
                    BidirectionCrossFiltering = sr.BidirectionCrossFiltering,
                    IsInactive = sr.IsInactive,
                    Type = sr.Type,
                };

                foreach (var fk in sr.SourceAttributes.SafeEnumerate())
                {
                    // Each id must resolve to an attribute of this model. Otherwise the read stops
                    // with code 96040 and the offending id, and no model is returned. Sources and
                    // Targets keep the order stored in the JSON.
                    r.Sources.Add(model.FindAttribute(fk) ?? throw new IntegrityValidationException(96040, "attid", fk));
                }

                foreach (var pk in sr.TargetAttributes.SafeEnumerate())
                {
                    r.Targets.Add(model.FindAttribute(pk) ?? throw new IntegrityValidationException(96040, "attid", pk));
                }

                model.Relations.Add(r);
            }

            foreach (var sf in (shadowModel.Model?.SecurityFilters).SafeEnumerate())
            {
                // The filter's attribute is resolved the same way, so an unknown SourceAttributeId
                // aborts the whole read.
                var f = new Internal.SecurityFilter
                {
                    Id = sf.Id,
                    Name = sf.Name,
                    SourceAttribute = model.FindAttribute(sf.SourceAttributeId) ?? throw new IntegrityValidationException(96040, "attid", sf.SourceAttributeId),
                    Operator = sf.Operator,
                    ContextPropertyName = sf.ContextPropertyName,
                    ContextType = sf.ContextType
                };

                model.SecurityFilters.Add(f);
            }

            // Assigning through the Model setter also sets model.Owner to ret.
            // Entity.OwnerDataSource needs that link to find the data sources assigned next.
            ret.Model = model;
            // Type is copied as stored, while the concrete class of the source is chosen
            // separately by ReadDataSource from the keys of the stored object.
            ret.DataSources = shadowModel.DataSources.SafeEnumerate().Select(ds => new DataSource { Id = ds.Id, Type = ds.Type, UnderlyingDataSource = ReadDataSource(ds.UnderlyingDataSource) }).ToList();

            return ret;
        }

        private static ITypedDataSource ReadDataSource(JObject sds)
        {
            if (sds != null)
            {
                // A JSON object that has a DocumentId counts as a referenced source even when it
                // also has a ConnectionString. An object with neither key is rejected with 96030.
                // A null source skips this block, so the data source keeps no source of its own.
                if (sds["DocumentId"] is { } deferenced)
                {
                    // DocumentVersion stays null when the key is absent or holds JSON null.
                    return new ReferencedDataSource
                    {
                        DocumentId = deferenced.Value<string>(),
                        DocumentVersion = sds["DocumentVersion"]?.Value<int?>()
                    };
                }
                else if (sds["ConnectionString"] is { } _)
                {
                    // Each field is read on its own, so a missing DatabaseVersion or Provider key
                    // leaves only that property null.
                    return new EmbeddedDataSource
                    {
                        ConnectionString = sds["ConnectionString"]?.Value<string>(),
                        DatabaseVersion = sds["DatabaseVersion"]?.Value<string>(),
                        Provider = sds["Provider"]?.Value<string>(),
                    };
                }
                else
                {
                    throw new IntegrityValidationException(96030);
                }
            }

            return null;
        }

        /// <summary>
        /// Mirrors the public graph with plain, id-based classes whose property names are the JSON
        /// keys. Renaming a property here changes the stored format, and existing JSON would no
        /// longer fill it.
        /// </summary>
        private sealed class SerializationModel
        {
            public SModel Model { get; set; }

            public List<DataSource> DataSources { get; set; }

            /// <summary>
            /// When both DataPackets and local_packets appear, DataPackets wins. If DataPackets is
            /// read first, the alias's ??= does nothing; if DataPackets comes later, its setter
            /// overwrites the list the alias stored.
            /// </summary>
            public List<DataPacket> DataPackets { get; set; }

            /// <summary>
            /// The name the designer's model (063) gives DataPackets; read, never written.
            /// </summary>
            [JsonProperty("local_packets")]
            private List<DataPacket> LocalPackets { set => DataPackets ??= value; }

            public List<IncrementalEntity> IncrementalEntities { get; set; }

            public List<CalculatedExpression> CalculatedExpressions { get; set; }

            public ModelType Type { get; set; }

            public class DataSource
            {
                public string Id { get; set; }

                public DataSourceType Type { get; set; }

                /// <summary>
                /// As with DataPackets, a non-null UnderlyingDataSource key wins over
                /// ConnectionInfo in either key order.
                /// </summary>
                public JObject UnderlyingDataSource { get; set; }

                /// <summary>
                /// The name the designer's model (063) gives UnderlyingDataSource; read, never written.
                /// </summary>
                [JsonProperty]
                private JObject ConnectionInfo { set => UnderlyingDataSource ??= value; }
            }

            public class SModel
            {
                public List<Entity> Entities { get; set; }

                public List<Relation> Relations { get; set; }

                public List<SecurityFilter> SecurityFilters { get; set; }
            }
            /// <summary>
            /// Holds attribute ids only, and SourceAttributes and TargetAttributes keep the order
            /// of the relation's Sources and Targets.
            /// </summary>
            public class Relation
            {
                public string Id { get; set; }

                public string Name { get; set; }

                public RelationType Type { get; set; }

                public List<string> SourceAttributes { get; set; }

                public List<string> TargetAttributes { get; set; }

                public bool BidirectionCrossFiltering { get; set; }

                public bool IsInactive { get; set; }
            }

            /// <summary>
            /// Attributes are nested under their entity, so each attribute's owner is implied by
            /// where it sits and is not stored.
            /// </summary>
            public class Entity
            {
                public string Id { get; set; }

                public string Name { get; set; }

                public string Binding { get; set; }

                public EntityBindingType BindingType { get; set; }

                public List<Attribute> Attributes { get; set; }

                public bool IsHidden { get; set; }

                public string GeneratedName { get; set; }

                public EntityParameterCollection EntityParameterCollection { get; set; }
            }

            public class EntityParameterCollection
            {
                public List<EntityParameter> EntityParameters { get; set; }
            }

            /// <summary>
            /// IsNullable defaults to true here as well, so a record missing the key reads back as
            /// nullable rather than false.
            /// </summary>
            public class Attribute
            {
                public string Id { get; set; }

                public string Name { get; set; }

                public string Binding { get; set; }

                public AttributeBindingType BindingType { get; set; }

                public AttributeLogicalDataType DataType { get; set; }

                public bool IsNullable { get; set; } = true;

                public bool IsUnique { get; set; } = false;

                public string CLRDataTypeName { get; set; }

                public bool IsHidden { get; set; }

                public bool IsDate { get; set; }

                public DataVizAIHint DataVizAIHint { get; set; }

                public string GeneratedName { get; set; }

                public string OriginName { get; set; }

                public bool? IsContainTimeZone { get; set; }

                public bool? IsUnsupported { get; set; }
            }


            public class SecurityFilter
            {
                public string Id { get; set; }

                public string Name { get; set; }

                /// <summary>
                /// Holds the Id of the filtered attribute. ConvertFromShadowModel turns it back
                /// into the attribute object or throws if no attribute has that id.
                /// </summary>
                public string SourceAttributeId { get; set; }

                public SecurityFilterOperator Operator { get; set; }

                public string ContextPropertyName { get; set; }

                public SecurityFilterContextType ContextType { get; set; }
            }
        }
    }
}
