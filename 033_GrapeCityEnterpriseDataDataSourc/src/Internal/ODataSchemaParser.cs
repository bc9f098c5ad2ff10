/*
 * Reads an OData version 4 EDMX metadata document into an ODataSchemaSet. Parse first collects
 * entity types, entity sets, complex types and enum types from every Schema element under
 * edmx:DataServices, tagging types with their schema's namespace and alias. Only after that does
 * it assemble them. Entity sets are joined to their entity types to form tables, and complex types
 * gain inherited fields. Columns with non-Edm types are linked to complex or enum types, and
 * navigation properties with referential constraints become reference relations. Type references
 * elsewhere in the document are matched as Namespace.Name or Alias.Name.
 */
using GrapeCity.Data.DataSource.Common.Abstraction.Exceptions;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;

namespace GrapeCity.Enterprise.Data.DataSource.OData.Internal
{
    internal class ODataSchemaParser
    {
        const string K_Namespace = "Namespace";
        const string K_Alias = "Alias";
        const string K_Name = "Name";
        const string K_Key = "Key";
        const string K_Schema = "Schema";
        const string K_PropertyRef = "PropertyRef";
        const string K_Property = "Property";
        const string K_NavigationProperty = "NavigationProperty";
        const string K_Type = "Type";
        const string K_Nullable = "Nullable";
        const string K_Partner = "Partner";
        const string K_ReferencedProperty = "ReferencedProperty";
        const string K_ReferentialConstraint = "ReferentialConstraint";
        const string K_EntitySet = "EntitySet";
        const string K_EntityType = "EntityType";
        const string K_Path = "Path";
        const string K_Target = "Target";
        const string K_EntityContainer = "EntityContainer";
        const string K_ComplexType = "ComplexType";
        const string K_NavigationPropertyBinding = "NavigationPropertyBinding";
        const string K_EnumType = "EnumType";
        const string K_Member = "Member";
        const string K_Value = "Value";
        const string K_edmx_DataServices = "edmx:DataServices";
        const string K_edmx_Reference = "edmx:Reference";
        const string K_edmx_Include = "edmx:Include";
        const string K_Uri = "Uri";
        const string K_BaseType = "BaseType";
        /// <summary>
        /// Matches a leading "Edm." prefix. It tells built-in types from special ones and is
        /// rewritten to "System." when mapping to CLR types.
        /// </summary>
        static readonly Regex _dataTypePrefixRegex = new Regex("^Edm\\.", RegexOptions.Compiled);
        /// <summary>
        /// Greedy, so it removes everything through the last dot: "NS.Sub.Product" becomes
        /// "Product".
        /// </summary>
        static readonly Regex _entityTypePrefixRegex = new Regex(".*\\.", RegexOptions.Compiled);
        /// <summary>
        /// Caps how far GetBaseTypeFields follows a BaseType chain, which also stops a cyclic chain
        /// from recursing without end.
        /// </summary>
        static readonly int ComplexTypeInheritMaxDepth=5;


        public ODataSchemaSet Parse(XmlDocument doc)
        {
            var subDocumnts = new List<ReferencSubDocumnt>();

            // The Version attribute on the root element is looked up without regard to case.
            var versionAttr = doc.DocumentElement.Attributes.OfType<XmlAttribute>().FirstOrDefault(s => StringComparer.InvariantCultureIgnoreCase.Equals(s.Name, "Version"))?.Value;

            // A value such as "4.0" passes. A missing attribute or any other major version is
            // rejected with the version-4-only error.
            if (string.IsNullOrEmpty(versionAttr) || new Version(versionAttr).Major != 4)
            {
                throw new GcException(GcErrorCode.GcODataDatasourceOnlyVersion4Supported);
            }


            var dataServices = doc.DocumentElement.ChildNodes.OfType<XmlNode>().FirstOrDefault(s => s.Name == K_edmx_DataServices);
            // A document without edmx:DataServices yields null rather than an empty set, so
            // callers must check for null.
            if (dataServices == null) return null;

            List<ODataTable> tables = null;

            var tableSchemas = new List<EntitySetInfo>();
            var entityTypeInfos = new List<EntityTypeInfo>();
            var complexTypes = new List<ComplexType>();
            var enumTypes = new List<EnumType>();

            //先全部解析然后重新组装
            foreach (var nodes in dataServices.ChildNodes.OfType<XmlNode>())
            {
                // Namespace and alias are read per Schema element and stamped onto each type
                // parsed inside it, since the child parsers do not see them.
                if (nodes.Name == K_Schema)
                {
                    var namespc = nodes.Attributes[K_Namespace]?.Value;
                    var alias = nodes.Attributes[K_Alias]?.Value;

                    foreach (var node in nodes.ChildNodes.OfType<XmlNode>())
                    {
                        switch (node.Name)
                        {
                            case K_EntityType:
                                // Entity types with no child elements come back null and are
                                // dropped.
                                var entityType = ParseTableSchema(node);
                                if (entityType != null)
                                {
                                    entityType.Namespace = namespc;
                                    entityType.NamespaceAlias = alias;
                                    entityTypeInfos.Add(entityType);
                                }
                                break;
                            case K_EntityContainer:
                                // Entity sets keep only the unqualified entity type name, so they
                                // are later joined to entity types by short name alone.
                                tableSchemas.AddRange(LoadTablesBaseInfo(node));
                                break;
                            case K_ComplexType:
                                var complexType = ParseComplexType(node);
                                if (complexType != null)
                                {
                                    complexType.Namespace = namespc;
                                    complexType.NamespaceAlias = alias;
                                    complexTypes.Add(complexType);
                                }
                                break;

                            case K_EnumType:
                                // ParseEnumType never returns null, so no check is needed here.
                                var enumType = ParseEnumType(node);
                                enumType.Namespace = namespc;
                                enumType.NamespaceAlias = alias;
                                enumTypes.Add(enumType);
                                break;
                        }
                    }
                }
            }

            #region 关联数据表

            // Joining happens only after all schemas are read, because an entity container may
            // refer to types declared in a later schema.
            tables = LoadTablesFronBaseInfo(tableSchemas, entityTypeInfos);
            // Tables whose entity set has no name are discarded.
            tables.RemoveAll(s => string.IsNullOrEmpty(s.EntitySetName));


            #endregion

            // Inherited fields are merged into the complex type objects before columns are linked
            // to them, so linked columns see the full field set.
            AddPropertiesForComplexTypeInherit(complexTypes, subDocumnts);
            ReviseColumnsComplexType(tables, complexTypes, enumTypes, subDocumnts);

            // Relations are built last because they need the final table list with EntitySetName,
            // Namespace and ExpandProperties filled in.
            var referenceRelations = ParseReferenceRelations(tables);


            return new ODataSchemaSet()
            {
                Tables = tables,
                ReferenceRelations = referenceRelations,
                ComplexTypes = complexTypes,
                EnumTypes = enumTypes,
                ReferenceDocumnts = subDocumnts
            };
        }

        /// <summary>
        /// Builds an entity type from an EntityType element. Key/PropertyRef names become Keys,
        /// Property elements become columns, and NavigationProperty elements become expand
        /// properties. It returns null when the element is not an EntityType or has no children.
        /// </summary>
        private EntityTypeInfo ParseTableSchema(XmlNode xmlNode)
        {
            if (xmlNode.Name != K_EntityType) return null;

            var entityName = xmlNode.Attributes[K_Name].Value;
            var keys = new List<string>();
            var columnSchemas = new List<OdataColumnSchema>();
            var expandProperties = new List<ODataExpandProperty>();

            if (xmlNode.ChildNodes.Count == 0) return null;

            foreach (var valNode in xmlNode.ChildNodes.OfType<XmlNode>())
            {
                switch (valNode.Name)
                {
                    case K_Key:
                        {
                            if (!valNode.HasChildNodes) continue;
                            foreach (var columnNode in valNode.ChildNodes.OfType<XmlNode>())
                            {
                                if (columnNode.Name != K_PropertyRef) continue;
                                var key = columnNode.Attributes[K_Name].Value;
                                keys.Add(key);
                            }

                            break;
                        }

                    case K_Property:
                        {
                            var tstr = valNode.Attributes[K_Type]?.Value;
                            // Any type not starting with "Edm." is special. This includes complex,
                            // enum and "Collection(...)" types, for example
                            // "Collection(Edm.String)". Such a column gets no DataType and keeps
                            // the raw string in SepcialTypeName for ReviseColumnsComplexType to
                            // resolve. A missing or unparseable Nullable attribute makes AllowNull
                            // true.
                            var isSepcialTypeStrStartsWith = !_dataTypePrefixRegex.IsMatch(tstr);
                            columnSchemas.Add(
                                 new OdataColumnSchema()
                                 {
                                     ColumnName = valNode.Attributes[K_Name]?.Value,
                                     DataType = isSepcialTypeStrStartsWith ? null : TryParseOdataType(tstr),
                                     AllowNull = (bool.TryParse(valNode.Attributes[K_Nullable]?.Value, out var nullable)) ? nullable : true,
                                     IsCollection = tstr.StartsWith("Collection("),
                                     SepcialTypeName = isSepcialTypeStrStartsWith ? tstr : null
                                 });
                            break;
                        }
                    case K_NavigationProperty:
                        // Only the first ReferentialConstraint child is kept. Without one, the
                        // property never yields a ReferenceRelation.
                        expandProperties.Add(new ODataExpandProperty()
                        {
                            Name = valNode.Attributes[K_Name]?.Value,
                            TargetType = valNode.Attributes[K_Type]?.Value,
                            Partner = valNode.Attributes[K_Partner]?.Value,
                            ReferentialConstraint = valNode.ChildNodes.OfType<XmlNode>().FirstOrDefault(c => c.Name == K_ReferentialConstraint) is XmlNode constraintNode ? new ReferentialConstraint()
                            {
                                PropertyName = constraintNode.Attributes[K_Property]?.Value,
                                ReferencedPropertyName = constraintNode.Attributes[K_ReferencedProperty]?.Value
                            } : null
                        });
                        break;
                }
            }

            return new EntityTypeInfo()
            {
                EntityName = entityName,
                Keys = keys,
                Columns = columnSchemas,
                ExpandProperties = expandProperties,
            };
        }

        /// <summary>
        /// Enum members are kept as name and value strings in document order. Child elements other
        /// than Member are ignored.
        /// </summary>
        private EnumType ParseEnumType(XmlNode xmlNode)
        {
            var val = new EnumType()
            {
                TypeName = xmlNode.Attributes[K_Name]?.Value,
                Items = new List<KeyValuePair<string, string>>()
            };

            foreach (var childNode in xmlNode.ChildNodes.OfType<XmlNode>())
            {
                if (childNode.Name != K_Member) continue;

                val.Items.Add(new KeyValuePair<string, string>(childNode.Attributes[K_Name]?.Value, childNode.Attributes[K_Value]?.Value));
            }

            return val;
        }

        /// <summary>
        /// Edm.DateTimeOffset maps to DateTime. Every other name has "Edm." replaced with "System."
        /// and is looked up with Type.GetType, so "Edm.Int32" becomes System.Int32. Names with no
        /// such type fall back to String.
        /// </summary>
        private Type TryParseOdataType(string typeStr)
        {
            if (typeStr == "Edm.DateTimeOffset") return typeof(DateTime);

            var dataSourceType = Type.GetType(_dataTypePrefixRegex.Replace(typeStr, "System."));
            return dataSourceType ?? typeof(String);
        }

        /// <summary>
        /// Fields are keyed by the Property names. A name repeated within one complex type makes
        /// ToDictionary throw.
        /// </summary>
        private ComplexType ParseComplexType(XmlNode node)
        {
            if (node.Name != K_ComplexType) return null;

            return new ComplexType()
            {
                TypeName = node.Attributes[K_Name]?.Value,
                BaseType = node.Attributes[K_BaseType]?.Value,
                Fields = node.ChildNodes.OfType<XmlNode>().Where(s => s.Name == K_Property).ToDictionary(s => s.Attributes[K_Name]?.Value, v => TryParseOdataType(v.Attributes[K_Type]?.Value))
            };
        }

        /// <summary>
        /// Collects each EntitySet in a container with its set name, unqualified type name and
        /// NavigationPropertyBinding path/target pairs. The bindings list stays null when the set
        /// has no child nodes.
        /// </summary>
        private List<EntitySetInfo> LoadTablesBaseInfo(XmlNode entityContainer)
        {
            var res = new List<EntitySetInfo>();


            foreach (var node in entityContainer.ChildNodes.OfType<XmlNode>())
            {
                if (node.Name != K_EntitySet) continue;

                var name = node.Attributes[K_Name]?.Value;
                var entityTypeString = _entityTypePrefixRegex.Replace(node.Attributes[K_EntityType]?.Value, string.Empty);

                var bindings = new EntitySetInfo()
                {
                    EntitySetName = name,
                    EntityTypeName = entityTypeString
                };
                res.Add(bindings);

                #region navigationPropertyBindings
                if (node.HasChildNodes)
                {
                    bindings.NavigationPropertyBindings = new List<NavigationPropertyBinding>();
                    foreach (var n in node.ChildNodes.OfType<XmlNode>())
                    {
                        if (n.Name != K_NavigationPropertyBinding) continue;

                        bindings.NavigationPropertyBindings.Add(new NavigationPropertyBinding()
                        {
                            Path = n.Attributes[K_Path]?.Value,
                            Target = n.Attributes[K_Target]?.Value
                        });
                    }
                }
                #endregion

            }


            return res;
        }

        /// <summary>
        /// Builds one ODataTable per entity set from the first entity type whose EntityName equals
        /// the set's unqualified type name. Sets whose type is not found are skipped.
        /// </summary>
        private List<ODataTable> LoadTablesFronBaseInfo(List<EntitySetInfo> tableBaseInfos, List<EntityTypeInfo> tableSchemas)
        {
            var res = new List<ODataTable>();

            foreach (var tables in tableBaseInfos)
            {
                var tableName = tables.EntitySetName;
                var entityTypeName = tables.EntityTypeName;
                var entityInfo = tableSchemas.FirstOrDefault(s => s.EntityName == entityTypeName);
                if (entityInfo != null)
                {
                    // The JSON round trip copies the entity type into a new ODataTable. This gives
                    // each entity set its own ExpandProperties objects, so setting TargetSetName
                    // for one set does not change another set that uses the same type.
                    var tableBase = JsonConvert.DeserializeObject<ODataTable>(JsonConvert.SerializeObject(entityInfo));
                    res.Add(tableBase);
                    tableBase.EntitySetName = tableName;

                    if (tables.NavigationPropertyBindings != null)
                    {
                        foreach (var binding in tables.NavigationPropertyBindings)
                        {
                            var bingdPath = binding.Path;
                            var bindingTarget = binding.Target;

                            // A binding is applied to the navigation property whose Name equals
                            // the binding Path. Bindings with no such property are ignored.
                            var expandProperty = tableBase.ExpandProperties?.FirstOrDefault(s => s.Name == bingdPath);
                            if (expandProperty != null)
                            {
                                expandProperty.TargetSetName = bindingTarget;
                            }
                        }
                    }
                }
            }

            return res;
        }

        #region Reference

        private void AddPropertiesForComplexTypeInherit(List<ComplexType> complexTypes, List<ReferencSubDocumnt> subDocumnts)
        {
            AddPropertiesForComplexTypeInherit(complexTypes);
        }

        /// <summary>
        /// For each complex type that names a BaseType, it gathers the fields of its whole base
        /// chain and appends them to its own fields. A field name found in both the type and a base
        /// makes ToDictionary throw.
        /// </summary>
        private void AddPropertiesForComplexTypeInherit(IEnumerable<ComplexType> allComplexTypes)
        {
            var currComplexTypes = allComplexTypes.Where(s => !string.IsNullOrEmpty(s.BaseType)).Select(s => new { Complex = s, BaseFields = GetBaseTypeFields(s, allComplexTypes).ToList() }).ToList();

            foreach (var item in currComplexTypes)
            {
                var complex = item.Complex;
                var baseTypeProperties = item.BaseFields;

                if (baseTypeProperties.Any())
                {
                    complex.Fields = complex.Fields.Concat(baseTypeProperties).ToDictionary(s => s.Key, v => v.Value);
                }
            }
        }

        /// <summary>
        /// Returns the fields of the resolved base type followed by those of its own bases. For C :
        /// B : A, a call for C yields B's fields and then A's. At most five ancestors are walked.
        /// An unresolved base contributes nothing.
        /// </summary>
        private IEnumerable<KeyValuePair<string, Type>> GetBaseTypeFields(ComplexType currentComplexType, IEnumerable<ComplexType> allComplexTypes,int recursionDepth=0)
        {
            if(recursionDepth >= ComplexTypeInheritMaxDepth)
                return Enumerable.Empty<KeyValuePair<string, Type>>();

            var complexType = this.TryFindCompleType(allComplexTypes, currentComplexType.BaseType, s => s.TypeName);

            if (complexType != null && !string.IsNullOrEmpty(complexType.BaseType))
            {
                var  baseTypeFields = GetBaseTypeFields(complexType, allComplexTypes, recursionDepth + 1);
                return complexType.Fields.Concat(baseTypeFields);
            }
            else
            {
                return complexType?.Fields ?? Enumerable.Empty<KeyValuePair<string, Type>>();
            }
        }
        #endregion

        /// <summary>
        /// For each column with a special type name, it looks for a complex type in this document,
        /// then in the referenced sub-documents. Failing that, it looks for an enum type in the
        /// same order. A match sets ComplexType. Otherwise EnumType is set, and it may be null.
        /// Lookups compare the raw type string exactly.
        /// </summary>
        private void ReviseColumnsComplexType(List<ODataTable> tables, List<ComplexType> complexTypes, List<EnumType> enumTypes, List<ReferencSubDocumnt> subDocumnts)
        {
            tables.SelectMany(s => s.Columns).Where(s => !string.IsNullOrEmpty(s.SepcialTypeName)).ToList().ForEach(s =>
            {
                var complexType = this.TryFindCompleType(complexTypes, s.SepcialTypeName, s => s.TypeName);

                if (complexType == null)
                {
                    foreach (var doc in subDocumnts)
                    {
                        var subType = this.TryFindCompleType(doc.SubSet.ComplexTypes, s.SepcialTypeName, s => s.TypeName);
                        if (subType != null)
                        {
                            complexType = subType;
                            break;
                        }
                    }
                }

                if (complexType != null)
                {
                    s.ComplexType = complexType;
                }
                else
                {
                    var enums = this.TryFindCompleType(enumTypes, s.SepcialTypeName, s => s.TypeName);

                    if (enums == null)
                    {
                        foreach (var doc in subDocumnts)
                        {
                            var subType = this.TryFindCompleType(doc.SubSet.EnumTypes, s.SepcialTypeName, s => s.TypeName);
                            if (subType != null)
                            {
                                enums = subType;
                                break;
                            }
                        }
                    }

                    s.EnumType = enums;
                }

            });
        }

        /// <summary>
        /// Matches when the target equals Namespace.TypeName or, if an alias exists,
        /// Alias.TypeName. With namespace "My.Model" and alias "self", type Address matches
        /// "My.Model.Address" or "self.Address". The comparison is case-sensitive, and the first
        /// match wins.
        /// </summary>
        private I TryFindCompleType<I>(IEnumerable<I> complexTypes, string targetTypeFullName, Func<I, string> func) where I : INamespaceInfo
        {
            return complexTypes.FirstOrDefault(v => (v.Namespace + "." + func(v)) == targetTypeFullName || (!string.IsNullOrEmpty(v.NamespaceAlias) && (v.NamespaceAlias + "." + func(v)) == targetTypeFullName));
        }



        /// <summary>
        /// Makes one relation per navigation property that has a referential constraint and whose
        /// target type names an entity type of a known table. The constraint's Property is the
        /// column on this set, and its ReferencedProperty is the column on the target set.
        /// </summary>
        private List<ReferenceRelation> ParseReferenceRelations(List<ODataTable> tables)
        {
            var referenceRelations = new List<ReferenceRelation>();

            foreach (var table in tables)
            {
                if (table.ExpandProperties == null) continue;

                foreach (var referenceConstraint in table.ExpandProperties.Where(s => s.ReferentialConstraint != null))
                {
                    // When several entity sets share the target entity type, the first table in
                    // the list is used.
                    var targetETN = tables.FirstOrDefault(s => (s.Namespace + "." + s.EntityName) == referenceConstraint.TargetType || (!string.IsNullOrEmpty(s.NamespaceAlias) && (s.NamespaceAlias + "." + s.EntityName) == referenceConstraint.TargetType));

                    if (targetETN != null)
                    {
                        var val = new ReferenceRelation()
                        {
                            TableName = table.EntitySetName,
                            ColumnName = referenceConstraint.ReferentialConstraint.PropertyName,
                            NavigationExpandName = referenceConstraint.Name
                        };

                        var schemaNamespace = targetETN.Namespace;
                        var schemaNamespaceAlias = targetETN.NamespaceAlias;
                        val.ReferencedTableName = targetETN.EntitySetName;
                        val.ReferencedColumnName = referenceConstraint.ReferentialConstraint.ReferencedPropertyName;

                        // Looks on the target for the reverse navigation property typed as a
                        // collection of this entity type, qualified with the target's namespace or
                        // alias. For example, with Order in "NS" and Customer having "Orders" of
                        // type "Collection(NS.Order)", the value is "Orders". It stays null when
                        // there is none.
                        val.CollectionExpandName = targetETN.ExpandProperties?.FirstOrDefault(s => s.TargetType == ("Collection(" + schemaNamespace + "." + table.EntityName + ")") || (!string.IsNullOrEmpty(schemaNamespaceAlias) && s.TargetType == ("Collection(" + schemaNamespaceAlias + "." + table.EntityName + ")")))?.Name;

                        referenceRelations.Add(val);
                    }
                }
            }

            return referenceRelations;
        }



    }


}
