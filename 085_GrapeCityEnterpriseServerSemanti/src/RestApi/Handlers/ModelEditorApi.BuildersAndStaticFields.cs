/*
 * Maps semantic-model items to the REST contracts used by the model editor and back, and holds
 * shared helpers and static settings. Entities become EntityContracts, and parameter contracts
 * become EntityParameters, with prompt lookups resolved from slash-separated id paths into
 * attribute references. CreateRole keeps an existing role if it still matches the requested
 * relation and entity pair. Otherwise it removes that role, inserts the relation if needed,
 * inserts a new role and calls UpdateModel. Two nested builders, each narrowed by optional
 * predicates set before use, produce the attribute list and the entity tree for the editor.
 * Regexes and JSON settings are static, so each is built once and shared by every instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using GrapeCity.DataModel.SemanticModeling.Definition;
using GrapeCity.DataModel.RelationalProvider.Definition;
using GrapeCity.Enterprise.Server.Semantic.RestApi.DataContracts;
using GrapeCity.Enterprise.Server.Semantic.RestApi.ModelEditor;
using GrapeCity.Enterprise.Server.Semantic.RestApi.Data;
using GrapeCity.Enterprise.Server.Semantic.Validation;
using DataType = GrapeCity.DataModel.SemanticModeling.Definition.DataType;
using Attribute = GrapeCity.DataModel.SemanticModeling.Definition.Attribute;
using GrapeCity.Enterprise.Server.Semantic.Management.Controls;
using System.IO;
using GrapeCity.DataModel.RelationalProvider;
using GrapeCity.Enterprise.Server.Semantic.Management;
using System.Xml.Linq;
using System.Security.Permissions;
using GrapeCity.Enterprise.Server.Semantic.Management.Resources;
using GrapeCity.Enterprise.Server.Semantic.RestApi.Servicing;
using GrapeCity.Enterprise.Server.Semantic.Migration;
using System.Security.Claims;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace GrapeCity.Enterprise.Server.Semantic.RestApi.Handlers
{
    public sealed partial class ModelEditorApi : IModelEditorApi
    {
        static EntityContract GetEntity(Entity entity, RelationalDataSourceView dataSourceView)
        {
            // The table is looked up by the binding's name, and the `as` cast yields null for
            // tables that are not LogicalTable. So Query stays null unless the entity is bound to
            // a logical table.
            LogicalTable logicalTable = entity.Binding == null ? null : dataSourceView.Tables.Find(entity.Binding.Name) as LogicalTable;
            // The default aggregate, default detail and identifying attribute collections are
            // flattened to their string forms, so the contract carries text rather than model
            // objects.
            return new EntityContract()
            {
                Id = entity.Id,
                Name = entity.Name,
                Description = entity.Description,
                Binding = entity.Binding == null ? null : entity.Binding.Format(),
                CollectionName = entity.CollectionName,
                Query = logicalTable == null ? null : logicalTable.QueryText,
                Hidden = entity.Hidden,
                CollapseInRelations = GetCollapseInRelations(entity),
                SecurityFilter = SecurityFilterContract.CreateFromEntity(entity),
                DefaultAggregateAttributes = entity.DefaultAggregateAttributes.Select(x => x.ToString()).ToArray(),
                DefaultDetailAttributes = entity.DefaultDetailAttributes.Select(x => x.ToString()).ToArray(),
                IdentifyingAttributes = entity.IdentifyingAttributes.Select(x => x.ToString()).ToArray()
            };
        }

        public static bool GetCollapseInRelations(Entity entity)
        {
            // A missing custom property and a property whose value is not a bool both read as
            // false.
            CustomProperty customProp = entity.CustomProperties.Find(CollapseInRolesPropertyName);
            if (customProp == null || !(customProp.Value is bool)) return false;
            return (bool)customProp.Value;
        }

        private IEnumerable<EntityParameter> CreateEntityParameters(SemanticModel model, IEnumerable<ProcedureParameterInfo> parametrInfos, IEnumerable<ParameterContract> parameters)
        {
            // Select is deferred, so the schema lookup and the ArgumentException for an unknown
            // name happen when the caller enumerates the result, not when this method returns.
            return parameters.Select(parameter => {
                // Names must match exactly; if the schema lists a name twice, the first entry
                // wins.
                var param = parametrInfos.FirstOrDefault(p => p.Name == parameter.Name);
                if (param == null)
                {
                    throw new ArgumentException("Could not find parameter in schema");
                }
                return CreateEntityParameter(model, param, parameter);
            });
        }

        public EntityParameter CreateEntityParameter(SemanticModel model, ProcedureParameterInfo parameterInfo, ParameterContract parameter)
        {
            // The semantic type comes from the schema's provider data type, so the contract cannot
            // choose the parameter type.
            EntityParameter entityParameter = new EntityParameter()
            {
                Name = parameter.Name,
                Type = parameterInfo.DataType.ToSemanticType()
            };
            // With a prompt description the parameter is user-prompted and gets a default and
            // optional valid values; without one, only the contract's fixed Value is converted
            // (the else branch).
            if (parameter.PromptDescription != null)
            {
                entityParameter.Prompt = parameter.PromptDescription.Prompt;
                entityParameter.AllowNull = parameter.PromptDescription.AllowNull;
                entityParameter.DefaultValue = SemanticExpressionHelper.ConvertValueToExpression(parameter.PromptDescription.DefaultValue.Value, entityParameter.Type, parameterInfo.DataType, entityParameter.Name, _serviceProvider);

                if (parameter.PromptDescription.AttributeReference != null)
                {
                    // The path is a list of GUIDs split on '/': the first is the base entity, the
                    // last is the attribute, and the ones between are roles. For "E/R1/R2/A" the
                    // base entity is E, the attribute is A and the role path is R1 then R2. A
                    // segment that is not a GUID makes the Guid constructor throw.
                    string[] pathIds = (parameter.PromptDescription.AttributeReference.Path.Split(new[] { '/' }));
                    Attribute attributeDef = model.FindItem<Attribute>(new Guid(pathIds.Last()));
                    if (attributeDef == null)
                    {
                        throw new InvalidOperationException(string.Format("Cannot resolve attribute for '{0}' parameter prompt.", entityParameter.Name));
                    }
                    var attributeRef = new AttributeReference(attributeDef);
                    // The loop starts at 1 and stops before the last index, so a two-segment path
                    // adds no role items.
                    for (var i = 1; i < pathIds.Length - 1; i++)
                    {
                        Role roleDef = model.FindItem<Role>(new Guid(pathIds[i]));
                        if (roleDef == null)
                        {
                            throw new InvalidOperationException(string.Format("Cannot resolve attribute for '{0}' parameter prompt.", entityParameter.Name));
                        }
                        attributeRef.Path.Add(new RolePathItem(roleDef));
                    }
                    // The lookup reference pairs the base entity id from the first segment with
                    // the attribute reference built above.
                    entityParameter.ValidValues = new ValidValues() { LookupReference = new LookupReference() { BaseEntityId = new Guid(pathIds.First()), Reference = attributeRef } };
                }
                else if (parameter.PromptDescription.ValidValues != null)
                {
                    // Literal choices: each label becomes a literal expression, and each value is
                    // converted with the same arguments as the default value.
                    entityParameter.ValidValues = new ValidValues() { Values = new ParameterValueCollection() };
                    foreach (var value in parameter.PromptDescription.ValidValues)
                    {
                        entityParameter.ValidValues.Values.Add(new ParameterValue()
                        {
                            Label = SemanticExpressionHelper.NewLiteral(value.Label),
                            Value = SemanticExpressionHelper.ConvertValueToExpression(value.Value, entityParameter.Type, parameterInfo.DataType, entityParameter.Name, _serviceProvider)
                        });
                    }
                }
            }
            else
            {
                // A non-prompted parameter carries only this converted fixed value; Prompt,
                // AllowNull and ValidValues keep their defaults.
                entityParameter.Value = SemanticExpressionHelper.ConvertValueToExpression(parameter.Value, entityParameter.Type, parameterInfo.DataType, entityParameter.Name, _serviceProvider);
            }
            return entityParameter;
        }

        static void ParsePath(string path, out string[] relationIds, out string attributeId)
        {
            // For "R1/R2/A" this gives relationIds ["R1","R2"] and attributeId "A". A single
            // segment gives an empty relationIds array and that segment as the attribute id.
            var ids = path.Split('/');
            attributeId = ids[ids.Length - 1];
            relationIds = ids.Length > 1 ? ids.Take(ids.Length - 1).ToArray() : new string[0];
        }

        IUserContextProvider GetUserContext()
        {
            IUserContextProvider userContextProvider = _serviceProvider.GetSvc<IUserContextProvider>();
            // A missing service is turned into an exception here, so callers can use the result
            // without their own null check.
            if (userContextProvider == null)
            {
                throw new NullReferenceException("Can not get IUserContextProvider in current context.");
            }
            return userContextProvider;
        }

        #region Private static fields

        /// <summary>
        /// Static readonly and compiled, so each pattern is built once and shared across all
        /// ModelEditorApi instances.
        /// </summary>
        static readonly Regex _logicalTableAndColumnNamevalidationRegex = new Regex(InputOutputProcessor.LogicalTableAndColumnNameValidationExpression, RegexOptions.Compiled);
        static readonly Regex _stringValidationExpressionRegex = new Regex(InputOutputProcessor.StringValidationExpression, RegexOptions.Compiled);
        /// <summary>
        /// The first group is greedy, so the match splits at the last semicolon: "x;y;z" gives path
        /// "x;y" and attributeId "z". A string with no semicolon does not match.
        /// </summary>
        static readonly Regex _bindingPathRegex = new Regex("^(?<path>.*);(?<attributeId>.*)$", RegexOptions.Compiled);

        static readonly DateTime DateTimeVal = new DateTime(0x4d9, 4, 15, 16, 0x17, 0x1f, 0x1b0);
        /// <summary>
        /// Matches the literal text "TextBox" anywhere in the input, case-sensitively.
        /// </summary>
        static readonly Regex _textboxRegex = new Regex("TextBox", RegexOptions.Compiled);
        /// <summary>
        /// Names may not contain angle brackets or square brackets anywhere.
        /// </summary>
        static readonly Regex _nameValidationRegex = new Regex("^[^<>\\[\\]]*$", RegexOptions.Compiled);
        /// <summary>
        /// Descriptions reject only angle brackets, so square brackets are allowed here.
        /// </summary>
        static readonly Regex _descriptionValidationRegex = new Regex("^[^<>]*$", RegexOptions.Compiled);
        /// <summary>
        /// Serialized output leaves out null members, writes enums by name and embeds no .NET type
        /// names.
        /// </summary>
        static readonly JsonSerializerSettings JsonSerializerSettings = new JsonSerializerSettings()
        {
            TypeNameHandling = TypeNameHandling.None,
            NullValueHandling = NullValueHandling.Ignore,
            Converters = new List<JsonConverter>() { new StringEnumConverter() }
        };

        #endregion

        /// <summary>
        /// 1对多关系可以继续添加子列表
        /// </summary>
        /// <param name="cardinality">The cardinality.</param>
        internal static bool CanAddChildList(Cardinality cardinality)
        {
            // OneToOne also returns true, so both cardinalities with a single source side allow a
            // child list; every other cardinality returns false.
            return cardinality == Cardinality.OneToMany || cardinality == Cardinality.OneToOne;
        }

        private bool CreateRole(SemanticModel semanticModel, ref cp input)
        {
            bool flag = false;
            // An empty roleId means there is no existing role, so the lookup is skipped and a new
            // role is inserted.
            Role itemById = input.roleId == Guid.Empty ? null : semanticModel.FindItem<Role>(input.roleId);
            if (itemById != null)
            {
                Relation relation = itemById.GetRelation();
                Entity sourceForeignKeyEntity = GetSourceEntity(semanticModel, relation);
                Entity targetForeignKeyEntity = GetTargetEntity(semanticModel, relation);
                // The existing role is kept only when its relation is still named by the requested
                // binding and its two entities are the requested pair, in either order.
                if (relation != null && relation.Name == input.binding && sourceForeignKeyEntity != null &&
                    targetForeignKeyEntity != null &&
                    ((sourceForeignKeyEntity.Id == input.baseEntityId &&
                      targetForeignKeyEntity.Id == input.targetEntityId) ||
                     (sourceForeignKeyEntity.Id == input.targetEntityId &&
                      targetForeignKeyEntity.Id == input.baseEntityId)))
                {
                    // This branch returns the negation of UpdateRole's result and skips relation
                    // insertion and UpdateModel.
                    flag = !UpdateRole(semanticModel, itemById, input.name, input.description);
                    return flag;
                }
                // A role that no longer matches is removed and then recreated by the insertion
                // steps below.
                itemById.Remove();
            }
            Entity entity1 = semanticModel.FindItem<Entity>(input.baseEntityId);
            Entity entity2 = semanticModel.FindItem<Entity>(input.targetEntityId);

            // The name is checked against the base entity after any stale role has been removed
            // above.
            RelationEditorHelper.CheckRoleNameUniqueness(entity1, input.name);

            RelationalDataSourceView sourceView = (RelationalDataSourceView)semanticModel.DataSourceView;
            // The data-source relation is created first, on the base entity's bound table, and
            // only when no relation with the binding's name exists. InsertRole then refers to it
            // by that name.
            if (sourceView.Relations.Find(input.binding) == null)
            {
                Table table = sourceView.Tables.Find(entity1.Binding.Name);
                _modelEditorServiceProvider.RelationsDataSource.InsertRelation(semanticModel, table, input.binding, input.description);
            }
            _modelEditorServiceProvider.SemanticModelDataSource.InsertRole(_modelEditorServiceProvider.GeneratorFactory, semanticModel, entity1, entity2, input.binding, input.name, input.description);
            // On the insertion path the method returns false after the model is updated.
            UpdateModel(semanticModel);
            return flag;
        }

        internal static bool IsManyToOneRole(Role role) => role.Cardinality == Cardinality.ManyToOne;

        internal static bool IsAggregatableAttribute(Attribute attribute)
        {
            // Attributes that are already aggregates or filters are never aggregatable, whatever
            // their data type.
            if (attribute.IsAggregate || attribute.IsFilter)
            {
                return false;
            }

            // Numeric, Decimal, Integer, DateTime and any type not listed below fall through and
            // return true.
            switch (attribute.DataType)
            {
                case DataType.None:
                case DataType.Text:
                case DataType.Logical:
                case DataType.TimeSpan:
                case DataType.All:
                case DataType.Binary:
                    return false;
            }
            return true;
        }

        internal static bool IsSingleValuedRole(Role role) => role.Cardinality == Cardinality.ManyToOne;

        internal static bool IsLogicalFilterAttribute(Attribute attribute)
        {
            // True only for a filter attribute whose data type is Logical.
            return attribute.IsFilter && attribute.DataType == DataType.Logical;
        }

        /// <summary>
        /// Builds the flat attribute list for one entity. Set AttributeFilter, IsDeletePermitted
        /// and IsAggregatesOnly before calling CreateList. By default deletion is permitted,
        /// non-aggregates are included and a null filter accepts every attribute.
        /// </summary>
        private sealed class AttributeListBuilder
        {
            private readonly SemanticModel _model;

            public Predicate<Attribute> AttributeFilter { get; set; }

            public bool IsDeletePermitted { get; set; } = true;

            public bool IsAggregatesOnly { get; set; } = false;

            public AttributeListBuilder(SemanticModel model)
            {
                _model = model;
            }

            public AttributeListContract CreateList(Guid entityId)
            {
                Entity entity = _model.FindItem<Entity>(entityId);
                // SelectAttributes applies IsAggregatesOnly first, and AttributeFilter narrows the
                // result; a null filter lets every attribute through.
                AttributeListEntry[] entries = SemanticModelDataSource.SelectAttributes(entity, IsAggregatesOnly).Where((Attribute attribute) => AttributeFilter == null || AttributeFilter(attribute)).Select(delegate (Attribute attribute)
                {
                    string str = FindError(attribute, out string text);
                    // A non-empty result from FindError marks a broken attribute. Its display name
                    // is replaced by the error text and ErrorDescription carries the detail.
                    bool flag = !string.IsNullOrEmpty(str);
                    return new AttributeListEntry
                    {
                        Id = attribute.Id,
                        IsSelectable = (!IsAggregatesOnly || attribute.IsAggregate),
                        IsHidden = attribute.Hidden,
                        ErrorDescription = ((!flag || string.IsNullOrEmpty(text)) ? null : text),
                        WithVariations = MayHaveVariations(attribute),
                        IsLogicalColumn = (attribute.GetAttributeColumn() is LogicalColumn),
                        Name = (flag ? str : attribute.Name),
                        DataType = GetTypedAttributeStyle(attribute),
                        Type = GetTypedAttributeStyleEx(attribute),
                        Variations = (attribute.Variations.Count == 0) ? new AttributeListEntryVariation[0] : attribute.Variations.Select((Attribute variation) => new AttributeListEntryVariation
                        {
                            Id = variation.Id,
                            Name = variation.Name,
                            DataType = GetTypedAttributeStyle(variation),
                            Type = GetTypedAttributeStyleEx(variation),
                            IsSelectable = true,
                            IsHidden = variation.Hidden
                        }).ToArray()
                    };
                }).ToArray();
                return new AttributeListContract
                {
                    IsAggregatesOnly = IsAggregatesOnly,
                    IsDeletePermitted = IsDeletePermitted,
                    Entries = entries
                };
            }

            private static string GetTypedAttributeStyle(Attribute attribute)
            {
                // The switch runs before the aggregate check, so an aggregate Integer still
                // reports "Numeric". "Aggregate" is returned only for aggregates whose type is in
                // neither list.
                switch (attribute.DataType)
                {
                    case DataType.Logical:
                    case DataType.Text:
                    case DataType.TimeSpan:
                    case DataType.DateTime:
                        return attribute.DataType.ToString();
                    case DataType.Numeric:
                    case DataType.Decimal:
                    case DataType.Integer:
                        return "Numeric";
                }
                if (attribute.IsAggregate)
                {
                    return "Aggregate";
                }
                return "Other";
            }

            private static string GetTypedAttributeStyleEx(Attribute attribute)
            {
                // An aggregate Decimal gives "attribute-aggregate-decimal" and a plain Text
                // attribute gives "attribute-text".
                return "attribute-" + (attribute.IsAggregate ? "aggregate-" : string.Empty) + attribute.DataType.ToString().ToLower();
            }

            private static bool MayHaveVariations(Attribute attribute)
            {
                // Hidden and aggregate attributes are never offered variations.
                if (attribute.Hidden || attribute.IsAggregate)
                {
                    return false;
                }

                // An attribute that is itself a variation cannot have variations of its own.
                if (attribute.VariationOf != null)
                {
                    return false;
                }

                // Of the remaining attributes, only numeric-family and Text types may have
                // variations.
                switch (attribute.DataType)
                {
                    case DataType.Numeric:
                    case DataType.Decimal:
                    case DataType.Integer:
                    case DataType.Text:
                        return true;
                }
                return false;
            }

            private static string FindError(Attribute attribute, out string description)
            {
                description = null;
                // Only expressions whose root node is a direct attribute reference are checked;
                // every other expression reports no error.
                if (attribute.Expression != null)
                {
                    AttributeReferenceNode attributeReferenceNode = attribute.Expression.Node as AttributeReferenceNode;
                    if (attributeReferenceNode != null && !IsValidAttributeReference(attributeReferenceNode))
                    {
                        description = "The referenced attribute is missing in the related entity";
                        // The resource string becomes the entry's display name, and the English
                        // description becomes its ErrorDescription.
                        return SR.FieldNullReference;
                    }
                }
                return null;
            }

            private static bool IsValidAttributeReference(AttributeReferenceNode aref)
            {
                // A reference counts as valid only if its attribute exists, has an owning entity,
                // and that entity's Attributes collection still contains it. This catches
                // references left behind after the target attribute was removed.
                Attribute attribute = aref.Attribute;
                if (attribute == null)
                {
                    return false;
                }
                Entity entity = attribute.Entity;
                return entity != null && entity.Attributes.Contains(attribute);
            }
        }

        /// <summary>
        /// 用于构建实体树，实体树可以包含所有实体，也可以是基于指定实体的某条关系。
        /// </summary>
        private sealed partial class EntityTreeBuilder
        {
            /// <summary>
            /// The model is fixed at construction. The three filters are optional, and a null
            /// filter accepts everything.
            /// </summary>
            private readonly SemanticModel _model;
            private const char _pathSeparator = '/';
            public Predicate<Attribute> AttributeFilter { get; set; }

            public Predicate<Entity> EntityFilter { get; set; }

            public Predicate<Role> RoleFilter { get; set; }

            public EntityTreeBuilder(SemanticModel model)
            {
                _model = model;
            }

            /// <summary>
            /// Three modes: no entity and no path lists the whole model; no entity with a path
            /// takes the base entity from the path's first segment; an explicit entity id uses the
            /// path as given.
            /// </summary>
            public EntityTreeContract CreateTree(Guid entityId, string path)
            {
                EntityTreeContract entityTreeContract = new EntityTreeContract()
                {
                    Items = new List<EntityTreeElement>()
                };
                if (entityId == Guid.Empty)
                {
                    if (!string.IsNullOrEmpty(path))
                    {
                        string str = path;
                        Guid guid = entityId;
                        // The first segment is parsed as the base entity GUID; a non-GUID first
                        // segment makes the Guid constructor throw.
                        var strArrays = str.Split('/', StringSplitOptions.None);
                        if (strArrays.Length != 0)
                        {
                            guid = new Guid(strArrays[0]);
                            // The base id is swapped for a placeholder and a trailing slash is
                            // trimmed. So "G/R1/" becomes "<BaseEntity>/R1" before GetEntityData
                            // runs.
                            str = str.Replace(guid.ToString(), "<BaseEntity>");
                            if (str.Last<char>() == '/')
                            {
                                str = str.Substring(0, str.Length - 1);
                            }
                        }
                        entityTreeContract.Items = GetEntityData(str, guid).ToList<EntityTreeElement>();
                        // The placeholder is restored to the real GUID in the paths of the
                        // top-level items and their direct children only; deeper descendants keep
                        // it.
                        foreach (EntityTreeElement item in entityTreeContract.Items)
                        {
                            var func = new Action<EntityTreeElement>((EntityTreeElement elem) => {
                                EntityTreeElementAttribute expr = elem.Attribute;
                                expr.Path = expr.Path.Replace("<BaseEntity>", guid.ToString());
                            });
                            func(item);
                            if (item.Children == null)
                            {
                                continue;
                            }
                            foreach (EntityTreeElement child in item.Children)
                            {
                                func(child);
                            }
                        }
                    }
                    else
                    {
                        entityTreeContract.Items = GetModelData();
                    }
                }
                else
                {
                    // With an explicit entity id, the path is passed through unchanged with no
                    // placeholder substitution.
                    entityTreeContract.Items = GetEntityData(path, entityId);
                }
                return entityTreeContract;
            }

            private IEnumerable<EntityTreeElement> GetModelData()
            {
                // Entities are filtered, sorted by name and materialized before each one is
                // projected to a tree node.
                return (from entity in (from e in this._model.Entities
                                        where (EntityFilter == null || EntityFilter(e))
                                        orderby e.Name
                                        select e).ToList<Entity>()
                        select new EntityTreeElement()
                        {
                            // Each entity becomes a closed top-level node with no children and the
                            // path "id/". Hidden entities get the "hidden" CSS class and all
                            // others get "normal".
                            Data = entity.Name,
                            State = "closed",
                            Attribute = new EntityTreeElementAttribute()
                            {
                                Id = entity.Id.ToString(),
                                Path = entity.Id.ToString() + '/',
                                Type = "role-single",
                                CssClass = entity.Hidden ? "hidden" : "normal"
                            },
                            Children = null
                        }).ToList<EntityTreeElement>();
            }
        }
    }
}
