/*
 * Defines serializable view models that flatten semantic model definitions into string and array
 * shapes for the REST layer. A Model builds one Entity per definition entity. Each Entity then
 * builds Attribute, Relation and ParameterForReport objects, turning Guids and enums into strings
 * and attribute references into slash-joined role paths. ModelEx and EntityEx build a richer,
 * name-sorted view of a relational model that includes the provider, connection string and table
 * bindings read from the data source view. IModelEditorApi is passed down from the top-level
 * constructors to the entity builders, which use it for report parameter UI data and relation
 * contracts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.Enterprise.Server.Semantic.Migration;
using GrapeCity.Enterprise.Server.Semantic.RestApi;
using GrapeCity.Enterprise.Server.Semantic.RestApi.Handlers;
using GrapeCity.Enterprise.Storage.Facade;
using GrapeCity.DataModel.SemanticModeling;
using GrapeCity.DataModel.SemanticModeling.Definition;
using GrapeCity.DataModel.RelationalProvider;
using GrapeCity.DataModel.RelationalProvider.Definition;
using GrapeCity.Enterprise.Server.Semantic.RestApi.DataContracts;
using System.Security.Claims;
using Grapecity.Enterprise.Server.Storage;
using System.Text;
using RxpDefn = GrapeCity.DataModel.SemanticModeling.Definition;

namespace Grapecity.Enterprise.Server.Dataset
{
    public static class SemanticViewModels
    {
        /// <summary>
        /// Plain field bag describing a model entry; nothing here fills or checks it.
        /// </summary>
        public class ModelInfo
        {
            public string Id;
            public string Title;
            public Operations Effective_ops;
            public int RevisionNo;
            public string ModelId;
            public string ModelVersion;
        }

        public class EntityInfo
        {
            public string Id;
            public string Name;
            public bool Hidden;
        }

        /// <summary>
        /// Lightweight model view that holds only entities, each converted with the same
        /// IModelEditorApi.
        /// </summary>
        public class Model
        {
            public Entity[] Entities;

            public Model()
            {
            }

            public Model(SemanticModelDefinition sm, IModelEditorApi modelEditorApi)
            {
                // The null-conditional chain leaves Entities null, not an empty array, when either
                // sm.Model or its Entities collection is null.
                Entities = sm.Model?.Entities?.Select(smEntity => new Entity(smEntity, modelEditorApi))?.ToArray();
            }
        }

#pragma warning disable CA1812
        /// <summary>
        /// Per-entity view that uses strings throughout, so ids, enum values and attribute paths
        /// reach the client as text.
        /// </summary>
        public class Entity
        {
            public string Id;
            public string Name;
            public bool Hidden;
            public Attribute[] Attributes;
            public Relation[] Relations;
            public ParameterForReport[] Parameters;
            public string[] DefaultAggregateAttributesIds;
            public string[] DefaultDetailAttributesIds;
            public string[] IdentifyingAttributesIds;

            public string Description;

            /// <summary>
            /// Joins the role ids along the reference path with '/' and appends the attribute id.
            /// Roles R1 and R2 with attribute A give "R1/R2/A". An empty path gives just "A",
            /// because the empty-string check avoids a leading slash.
            /// </summary>
            private static string AttrIdPath(GrapeCity.DataModel.SemanticModeling.Definition.AttributeReference reference)
            {
                var path = string.Join("/",
                    reference.Path.Select(p => p.RoleId.ToString()));
                var attrId = reference.Attribute.Id.ToString();
                return path == "" ? attrId : $"{path}/{attrId}";
            }

            public Entity()
            {
            }

            /// <summary>
            /// Every collection is read with a null-conditional, so a missing collection on the
            /// definition becomes a null array instead of throwing.
            /// </summary>
            public Entity(GrapeCity.DataModel.SemanticModeling.Definition.Entity smEntity, IModelEditorApi modelEditorApi)
            {
                Id = smEntity.Id.ToString();
                Name = smEntity.Name;
                Hidden = smEntity.Hidden;
                Attributes = smEntity.Attributes?.Select(
                    smAttribute => new Attribute(smAttribute))?.ToArray();
                Relations = smEntity.Roles?.Select(smRole => new Relation(smRole))?.ToArray();
                // Each parameter gets the entity's owning SemanticModel, which modelEditorApi
                // needs to build its UI description.
                Parameters = smEntity.Parameters?.Select(
                    smParameter => new ParameterForReport(smEntity.SemanticModel, smParameter, modelEditorApi))?.ToArray();
                // These three id lists use the same path format as AttrIdPath, so they can be
                // matched against the role paths the client walks.
                DefaultAggregateAttributesIds = smEntity.DefaultAggregateAttributes?.Select(AttrIdPath).ToArray();
                DefaultDetailAttributesIds = smEntity.DefaultDetailAttributes?.Select(AttrIdPath).ToArray();
                IdentifyingAttributesIds = smEntity.IdentifyingAttributes?.Select(AttrIdPath).ToArray();
                Description = smEntity.Description;
            }
        }

        /// <summary>
        /// Name-sorted editor view of a whole relational model, including the connection details of
        /// its first data source.
        /// </summary>
        public class ModelEx
        {
            public string Id;
            public string Name;
            public string Provider;
            public string ConnectionString;
            public int? CommandTimeout;

            public EntityEx[] Entities;


            public ModelEx(GrapeCity.DataModel.SemanticModeling.Definition.SemanticModel model, string id, string name, IModelEditorApi modelEditorApi)
            {
                // The cast requires a relational data source view; any other kind throws
                // InvalidCastException. Entities are ordered by Name with the default string
                // comparer.
                Entities = model.Entities
                    .Select(smEntity =>
                        new EntityEx(model, smEntity, (RelationalDataSourceView)model.DataSourceView, modelEditorApi))
                    .OrderBy(e => e.Name)
                    .ToArray();
                Id = id;
                Name = name;

                // Only the first data source is read for the provider and connection string, so an
                // empty DataSources collection fails here.
                Provider = CsProviderToJsProvider(model.DataSourceView.DataSources[0].Provider);
                ConnectionString = model.DataSourceView.DataSources[0].UnresolvedConnectionString;
                // GetCommandTimeout returns an int?, so a model without a timeout yields null
                // here.
                CommandTimeout = model.GetCommandTimeout();
            }

            /// <summary>
            /// Maps upper-case provider codes to client-side names. The string switch is
            /// case-sensitive, so "oracle" or any unknown code maps to an empty string rather than
            /// throwing.
            /// </summary>
            private static string CsProviderToJsProvider(string csProvider)
            {
                return csProvider switch
                {
                    "ORACLE" => "Oracle",
                    "SQLCLIENT" => "SqlServer",
                    "MYSQL" => "MySql",
                    "POSTGRESQL" => "Postgres",
                    "SQLITE" => "SQLite",
                    _ => string.Empty
                };
            }
        }

        /// <summary>
        /// Unlike AttrIdPath, this keeps the role path and the attribute id in separate fields.
        /// Path is "" when the reference has no roles.
        /// </summary>
        public class SimpleAttributeContract
        {
            public string Id { get; set; }
            public string Path { get; set; }
            public string Name { get; set; }
            public string EntityId { get; set; }
            public bool Hidden { get; set; }

            public SimpleAttributeContract(RxpDefn.AttributeReference reference)
            {
                Id = reference.Attribute.Id.ToString();
                Path = string.Join("/", reference.Path.Select(p => p.RoleId.ToString()));
                Name = reference.Attribute.Name;
                // EntityId is the entity that owns the attribute, read from the attribute itself
                // rather than from whichever entity holds the reference.
                EntityId = reference.Attribute.Entity.Id.ToString();
                Hidden = reference.Attribute.Hidden;
            }
        }

        public class EntityEx
        {
            public Guid Id { get; set; }
            public string Name { get; set; }
            public string Description { get; set; }
            public string ProcedureBinding { get; set; }

            public string Binding { get; set; }
            public string CollectionName { get; set; }
            public string Query { get; set; }

            public bool Hidden { get; set; }

            public bool CollapseInRelations { get; set; }

            public SecurityFilterContract SecurityFilter { get; set; }

            public SimpleAttributeContract[] DefaultAggregateAttributes { get; set; }

            public SimpleAttributeContract[] DefaultDetailAttributes { get; set; }

            public SimpleAttributeContract[] IdentifyingAttributes { get; set; }

            public AttributeContract[] Attributes;
            public RelationContract[] Relations;
            public Parameter[] Parameters;

            /// <summary>
            /// Builds the editor view of one entity. The binding name is resolved against
            /// dataSourceView's tables to learn whether it is a stored procedure or a logical query
            /// table.
            /// </summary>
            public EntityEx(RxpDefn.SemanticModel semanticModel, RxpDefn.Entity entity, RelationalDataSourceView dataSourceView, IModelEditorApi modelEditorApi)
            {
                var table = dataSourceView.Tables.Find(entity.Binding.Name);

                Id = entity.Id;
                Name = entity.Name;
                Description = entity.Description;
                // For stored procedure tables, the name is built from the escaped schema and table
                // name joined with '_'. Schema "dbo" and table "Get_Orders" give "dbo_Get\_Orders"
                // before TableBinding is applied. Any other table, including a null lookup result,
                // falls through to the formatted entity binding.
                ProcedureBinding = table is StoredProcedureTable
                    ? new TableBinding(JoinEscaped(new[] { table.DbSchemaName, table.DbTableName }, '_')).Name
                    : entity.Binding?.Format();
                Binding = entity.Binding?.Format();
                CollectionName = entity.CollectionName;
                // Query is filled only for logical tables and stays null for every other table
                // kind.
                Query = (table as LogicalTable)?.QueryText;
                Hidden = entity.Hidden;
                // This is a static helper on ModelEditorApi, not a call through the injected
                // modelEditorApi instance.
                CollapseInRelations = ModelEditorApi.GetCollapseInRelations(entity);
                // These conversions have no null-conditional, so they expect non-null collections;
                // a null one makes Select throw ArgumentNullException.
                DefaultAggregateAttributes = entity.DefaultAggregateAttributes
                    .Select(x => new SimpleAttributeContract(x))
                    .ToArray();
                DefaultDetailAttributes = entity.DefaultDetailAttributes
                    .Select(x => new SimpleAttributeContract(x))
                    .ToArray();
                IdentifyingAttributes = entity.IdentifyingAttributes
                    .Select(x => new SimpleAttributeContract(x))
                    .ToArray();
                // The security filter is never filled by this constructor.
                SecurityFilter = null;

                // Attributes, relations and parameters are each sorted by Name, so the client sees
                // a stable alphabetical order.
                Attributes = entity.Attributes
                    .Select(smAttribute => AttributeContract.CreateFromAttribute(smAttribute))
                    .OrderBy(x => x.Name)
                    .ToArray();

                // Relation contracts come from modelEditorApi, which is given the whole semantic
                // model along with the role.
                Relations = entity.Roles
                    .Select(smRole => modelEditorApi.GetRelation(semanticModel, smRole))
                    .OrderBy(x => x.Name)
                    .ToArray();
                Parameters = entity.Parameters
                    .Select(smParameter => new Parameter(smParameter))
                    .OrderBy(x => x.Name)
                    .ToArray();
            }

            /// <summary>
            /// Joins values with a delimiter and escapes them. A backslash goes before every
            /// backslash or delimiter inside a value, and a null value is written as the two
            /// characters "\0" so it stays distinct from "", which writes nothing. ["a_b", null,
            /// ""] with '_' gives "a\_b_\0_".
            /// </summary>
            private string JoinEscaped(IEnumerable<string> values, char delimiter)
            {
                // A backslash delimiter is rejected because it would clash with the escape
                // character and make the output ambiguous.
                if (delimiter == '\\')
                {
                    throw new ArgumentException("The '\\' char is not acceptable.", nameof(delimiter));
                }

                var result = new StringBuilder();
                // The first flag places delimiters only between values. An empty sequence returns
                // "".
                var first = true;
                foreach (var v in values)
                {
                    if (!first)
                    {
                        result.Append(delimiter);
                    }
                    else
                    {
                        first = false;
                    }

                    if (v == null)
                    {
                        result.Append("\\0");
                    }
                    else
                    {
                        foreach (char c in v)
                        {
                            if ('\\' == c || delimiter == c)
                            {
                                result.Append('\\');
                            }

                            result.Append(c);
                        }
                    }
                }

                return result.ToString();
            }
        }

        /// <summary>
        /// Role path step that carries the role's name next to its id, so the client can show
        /// readable paths.
        /// </summary>
        public class RolePathItem
        {
            public string RoleId;
            public string Name;
            public RolePathItem(RxpDefn.RolePathItem item)
            {
                RoleId = item.RoleId.ToString();
                Name = item.Role.Name;
            }
        }

        /// <summary>
        /// Object form of an attribute reference that keeps the full Attribute and an ordered list
        /// of path steps instead of a joined string.
        /// </summary>
        public class AttributeReference
        {
            public Attribute Attribute;
            public List<RolePathItem> Path;

            public AttributeReference(RxpDefn.AttributeReference item)
            {
                Attribute = new Attribute(item.Attribute);
                Path = item.Path.Select(p => new RolePathItem(p)).ToList();
            }
        }

        /// <summary>
        /// Client view of a semantic attribute, with enum-typed properties turned into their names.
        /// </summary>
        public class Attribute
        {
            public string Id;
            public string Name;
            public bool Hidden;
            public string DataType;
            public string LogicalDataType;
            public string Format;
            public bool IsAggregate;
            public bool DiscourageGrouping;
            public Attribute[] Variations;
            public string Description;

            public Attribute()
            {
            }

            public Attribute(GrapeCity.DataModel.SemanticModeling.Definition.Attribute smAttribute)
            {
                Id = smAttribute.Id.ToString();
                Name = smAttribute.Name;
                Hidden = smAttribute.Hidden;
                // Enum ToString yields the member name, so the client receives symbolic type names
                // rather than numbers.
                DataType = smAttribute.DataType.ToString();
                LogicalDataType = smAttribute.LogicalDataType.ToString();
                Format = smAttribute.Format;
                IsAggregate = smAttribute.IsAggregate;
                DiscourageGrouping = smAttribute.DiscourageGrouping;
                // Variations are converted recursively with this same constructor; a null
                // Variations collection stays null.
                Variations = smAttribute.Variations?.Select(v => new Attribute(v)).ToArray();
                Description = smAttribute.Description;
            }
        }

        /// <summary>
        /// Client view of a role, which is exposed here under the name relation.
        /// </summary>
        public class Relation
        {
            public string Id;
            public string Name;
            public bool Hidden;
            public string Cardinality;
            public string RelatedEntityId;
            public string[] HiddenFields;

            public string Description;

            public Relation()
            {
            }

            public Relation(RxpDefn.Role smRole)
            {
                Id = smRole.Id.ToString();
                Name = smRole.Name;
                Hidden = smRole.Hidden;
                Cardinality = smRole.Cardinality.ToString();
                RelatedEntityId = smRole.RelatedEntity.Id.ToString();
                // Only the field ids of the hidden fields are kept, as strings.
                HiddenFields = smRole.HiddenFields?.Select(f => f.FieldId.ToString()).ToArray();
                Description = smRole.Description;
            }
        }

        /// <summary>
        /// Editor view of an entity parameter, with values rendered through Format.
        /// </summary>
        public class Parameter
        {
            public string Id;
            public string Name;
            public string DataType;
            public string Value;
            public string DefaultValue;
            public _ParameterValue[] ValidValues;
            public bool? AllowNull;
            public string Prompt;

            public Parameter()
            {
            }

            public Parameter(RxpDefn.EntityParameter smParameter)
            {
                Id = smParameter.Id.ToString();
                Name = smParameter.Name;
                DataType = smParameter.Type.ToString();
                // A null Value or DefaultValue stays null; otherwise the definition's own Format
                // output is used.
                Value = smParameter.Value?.Format();
                DefaultValue = smParameter.DefaultValue?.Format();
                // ValidValues is null when either the ValidValues object or its Values collection
                // is null.
                ValidValues = smParameter.ValidValues?.Values?.Select(v => new _ParameterValue(v)).ToArray();
                AllowNull = smParameter.AllowNull;
                Prompt = smParameter.Prompt;
            }
        }

        /// <summary>
        /// Report-facing parameter view. Its basic fields are copied from the definition, and its
        /// UI fields come from modelEditorApi.
        /// </summary>
        public class ParameterForReport
        {
            public string Id;
            public bool IsSpecial;
            public string Name;
            public string DataType;
            public string Value;
            public EntityProcedureUiParameterValue DefaultValue;
            public EntityProcedureUiParameterValidValuesDomain ValidValuesDomain;
            public IEnumerable<EntityProcedureUiParameterValue> ValidValues;
            public EntityProcedureUiAtributeReference AttributeReference;
            public bool? AllowNull;
            public string Prompt;

            public ParameterForReport()
            {
            }

            public ParameterForReport(RxpDefn.SemanticModel model, RxpDefn.EntityParameter smParameter, IModelEditorApi modelEditorApi)
            {
                Id = smParameter.Id.ToString();
                Name = smParameter.Name;
                DataType = smParameter.Type.ToString();
                Value = smParameter.Value?.Format();
                AllowNull = smParameter.AllowNull;
                Prompt = smParameter.Prompt;

                // A single UI descriptor supplies all five UI-related fields, so they always come
                // from the same call.
                var ui = modelEditorApi.CreateEntityProcedureUiParameter(model, smParameter);
                IsSpecial = ui.IsSpecial;
                DefaultValue = ui.DefaultValue;
                ValidValuesDomain = ui.ValidValuesDomain;
                ValidValues = ui.ValidValues;
                AttributeReference = ui.AttributeReference;
            }
        }

        /// <summary>
        /// Label and value pair of a parameter's valid value, both rendered with Format.
        /// </summary>
        public class _ParameterValue
        {
            public string Label;
            public string Value;

            public _ParameterValue()
            {
            }

            /// <summary>
            /// Label and Value are formatted without null checks, so both must be present on the
            /// source value.
            /// </summary>
            public _ParameterValue(RxpDefn.ParameterValue smParameterValue)
            {
                Label = smParameterValue.Label.Format();
                Value = smParameterValue.Value.Format();
            }
        }

        #region Abstraction_SemanticModelApi
        /// <summary>
        /// Id and name pair used by the name validation request.
        /// </summary>
        public class ValidateNameModel
        {
            public string Id { get; set; }
            public string Name { get; set; }
        }

        public class CreateSemanticModelRequestModel
        {
            public string Name { get; set; }

            public string Provider { get; set; }

            public string ConnectionString { get; set; }

            public string[] Tables { get; set; }

            public bool FindRelations { get; set; }

            /// <summary>
            /// CommandTimeout is a string in this request, while ModelEx exposes it as int?.
            /// </summary>
            public string CommandTimeout { get; set; }
        }
        #endregion

        public class DocumentWrapper
        {
            public string DocumentId { get; set; }
            public string AttachmentId { get; set; }
            public Document Document { get; set; }
        }

        /// <summary>
        /// The bool? flags leave an unset option as null, which stays distinct from an explicit
        /// false.
        /// </summary>
        public class EntityScope
        {
            public string baseEntityName;
            public string[] attributePaths;
            public bool? byId;
            public bool? withRelations;
        }

        /// <summary>
        /// Batch of scopes to load, together with ids the caller lists as excluded.
        /// </summary>
        public class EntityScopeRequest
        {
            public EntityScope[] scopes;
            public string[] excludedIds;
        }

        public class EntityScopeResponse
        {
            public Entity[] Entities;
            public string[] Errors;
            public string[] ScopesLoaded;

            /// <summary>
            /// Converts each loaded definition entity through the same Entity constructor, turns
            /// the loaded scope Guids into strings and copies the errors into an array. Each input
            /// sequence is enumerated once.
            /// </summary>
            public EntityScopeResponse(IEnumerable<GrapeCity.DataModel.SemanticModeling.Definition.Entity> smEntities, IEnumerable<Guid> scopesLoaded, IEnumerable<string> errors, IModelEditorApi modelEditorApi)
            {
                Entities = smEntities.Select(sme => new Entity(sme, modelEditorApi)).ToArray();
                ScopesLoaded = scopesLoaded.Select(id => id.ToString()).ToArray();
                Errors = errors.ToArray();
            }
        }
    }
#pragma warning restore CA1812
}
