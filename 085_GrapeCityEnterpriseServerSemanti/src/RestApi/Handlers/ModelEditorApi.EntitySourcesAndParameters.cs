/*
 * Serves a model editor's REST handlers that read a draft semantic model, fetched from
 * _modelDraftStorage by id and _session, and turn its items, found by Guid, into contract objects.
 * Attribute value lists come from a one-measure semantic query that is serialized to XML and run
 * over a SemanticConnection on the in-memory model, then de-duplicated, sorted and labelled.
 * Entity relationships are listed by walking an entity hierarchy view along a slash-separated
 * path. Entity source checks, schema and preview resolve stored procedure parameters first, then
 * tabulate a reader's columns or first rows. Procedure parameters become UI objects by turning
 * expressions into strings.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Xml;

using GrapeCity.DataModel.SemanticModeling.Extensibility;
using GrapeCity.DataModel.SemanticModeling.Extensibility.Generation;
using GrapeCity.DataModel.SemanticModeling.Definition;
using GrapeCity.DataModel.SemanticModeling.RelationalModel.Definition;
using GrapeCity.DataModel.SemanticModeling.Data;
using GrapeCity.DataModel.SemanticModeling.Data.Definition;
using GrapeCity.DataModel.SemanticModeling.Serialization;
using GrapeCity.DataModel.RelationalProvider;
using GrapeCity.DataModel.RelationalProvider.Generation;
using GrapeCity.DataModel.RelationalProvider.Generation.DataSourceViewTools;
using GrapeCity.DataModel.RelationalProvider.Serialization;


using GrapeCity.DataModel.SemanticProvider;
using GrapeCity.DataModel.SemanticProvider.Data;
using GrapeCity.DataModel.SemanticProvider.Extensibility;

using GrapeCity.Enterprise.Server.Semantic.RestApi.DataContracts;
using GrapeCity.Enterprise.Server.Semantic.RestApi.Data;
using GrapeCity.Enterprise.Server.Semantic.RestApi.Servicing;
using GrapeCity.Enterprise.Server.Semantic.RestApi.ModelEditor;
using GrapeCity.Enterprise.Server.Semantic.Migration;
using GrapeCity.Enterprise.Server.Semantic.Management.Data;
using GrapeCity.Enterprise.Server.Semantic.Management.Controls.ModelEditorImpl;

using GrapeCity.Enterprise.Storage.Facade;

using GrapeCity.Enterprise.Server.Semantic.Management.Resources;

using Attribute = GrapeCity.DataModel.SemanticModeling.Definition.Attribute;
using Expression = GrapeCity.DataModel.SemanticModeling.Definition.Expression;
using IServiceProvider = System.IServiceProvider;
using GrapeCity.Enterprise.Server.Semantic.RestApi.Exceptions;
using IUserContextProvider = GrapeCity.Enterprise.Server.Semantic.RestApi.Servicing.IUserContextProvider;

namespace GrapeCity.Enterprise.Server.Semantic.RestApi.Handlers
{
    public sealed partial class ModelEditorApi : IModelEditorApi
    {
        /// <inheritdoc />
        public ParameterValueContract[] GetValuesForAttributeReference(string id, Guid attributeId)
        {
            // The draft is loaded for the current session and handed to the overload that takes
            // the model itself.
            SemanticModel model = _modelDraftStorage.GetSemanticModel(id, _session);
            return GetValuesForAttributeReference(model, attributeId);
        }

        /// <summary>
        /// Builds the value list for one attribute: empty when the attribute is absent, a fixed
        /// pair for Boolean attributes, and otherwise the values actually returned by querying the
        /// model.
        /// </summary>
        private ParameterValueContract[] GetValuesForAttributeReference(SemanticModel model, Guid attributeId)
        {
            // When no attribute with this id is found, the result is an empty array rather than an
            // exception.
            Attribute attribute = FindItem<Attribute>(model, attributeId);

            ParameterValueContract[] ret;
            if (attribute is null)
            {
                ret = new ParameterValueContract[0];
            }
            else if (attribute.DataType == DataType.Boolean)
            {
                // Boolean attributes skip the query and always yield exactly two entries, false
                // then true, with bool.ToString() text ("False", "True") as both label and value;
                // no null entry is offered.
                ret = new[] {
                    new ParameterValueContract {
                        Label = false.ToString(),
                        Value = new ValueContract {
                            IsSpecial = false,
                            StringValue = false.ToString()
                        }
                    }, new ParameterValueContract {
                        Label = true.ToString(),
                        Value = new ValueContract {
                            IsSpecial = false,
                            StringValue = true.ToString()
                        }
                    }
                };
            }
            else
            {
                // The query has one measure, the attribute itself, with the attribute's own entity
                // as base, so column 0 of each result row carries an attribute value.
                Expression attributeExpression = new Expression(
                    attribute.Name,
                    new AttributeReferenceNode(attribute));
                SemanticQuery semanticQuery = new SemanticQuery();
                MeasureGroup measureGroup = new MeasureGroup
                {
                    BaseEntity = attribute.Entity
                };
                measureGroup.Measures.Add(attributeExpression);
                semanticQuery.MeasureGroups.Add(measureGroup);

                // CommandText takes a string, so the query object is written out as XML through
                // SemanticQuerySerializationManager before it is executed.
                StringBuilder semanticQuerySb = new StringBuilder();
                using (StringWriter sw = new StringWriter(semanticQuerySb))
                {
                    using (XmlTextWriter writer = new XmlTextWriter(sw))
                    {
                        SemanticQuerySerializationManager serializationManager = new SemanticQuerySerializationManager();
                        serializationManager.Write(semanticQuery, writer);
                    }
                }

                // Items go into a HashSet, so an item equal to one already collected (by
                // LookupItem's equality) is kept once.
                HashSet<LookupItem> lookupItems = new HashSet<LookupItem>();
                // The connection resolves the model through an InMemoryModelResolver built over
                // the draft model passed in, with an empty connection string.
                SemanticConnection connection = new SemanticConnection("", new InMemoryModelResolver(model));
                using (connection)
                {
                    // Set before Open so that the connection opens with model validation turned
                    // off.
                    connection.ValidateModel = false;
                    connection.Open();
                    IDbCommand command = connection.CreateCommand();
                    // Only a command that really is a SemanticCommand gets the service provider
                    // carrying the user context provider; any other command type runs without it.
                    SemanticCommand semanticCommand = command as SemanticCommand;
                    if (semanticCommand is not null)
                    {
                        IUserContextProvider userContextProvider = _serviceProvider.GetSvc<IUserContextProvider>();
                        semanticCommand.ServiceProvider = new LancerServiceProviderImpl(userContextProvider);
                    }
                    command.CommandText = semanticQuerySb.ToString();
                    using IDataReader reader = command.ExecuteReader();
                    while (reader.Read())
                    {
                        // A DBNull row becomes a special item with a null value, which is later
                        // shown as NullSpecialValue.
                        object value = reader.GetValue(0);
                        if (DBNull.Value.Equals(value))
                        {
                            lookupItems.Add(new LookupItem(true, null));
                        }
                        else
                        {
                            // Strings that are empty or only whitespace are dropped; other strings
                            // are kept untrimmed, so " a " is stored as " a ".
                            if (value is string strValue && strValue.Trim() == string.Empty)
                            {
                                continue;
                            }
                            lookupItems.Add(new LookupItem(false, value));
                        }
                    }
                }

                var culture = System.Globalization.CultureInfo.InvariantCulture;
                // Sorting puts special items first (descending on a bool puts true first), then
                // orders by value. The label is NullSpecialValue for null, the invariant string
                // when the attribute has no Format, or the value run through that format. For
                // example, Format "N2" with values 3.5 and DBNull gives labels NullSpecialValue
                // and "3.50", and StringValues NullSpecialValue and "3.5".
                ret = lookupItems.OrderByDescending(item => item.IsSpecial)
                    .ThenBy(item => item.Value)
                    .Select(item => new
                    {
                        item,
                        isNull = item.IsSpecial && item.Value == null
                    })
                    .Select(a => new
                    {
                        a,
                        value = a.isNull ? NullSpecialValue : a.item.Value
                    })
                    .Select(a => new ParameterValueContract
                    {
                        Label = a.a.isNull
                            ? NullSpecialValue
                            : (String.IsNullOrEmpty(attribute.Format)
                                ? Convert.ToString(a.value, culture)
                                : String.Format(culture, "{0:" + attribute.Format + "}", a.value)),
                        Value = new ValueContract
                        {
                            IsSpecial = a.a.item.IsSpecial,
                            StringValue = Convert.ToString(a.value, culture)
                        }
                    }).ToArray();
            }

            return ret;
        }

        /// <inheritdoc />
        public EntityRelationshipContract GetEntityRelationships(string id, string path)
        {
            // The first path segment must be the base entity's Guid (new Guid throws otherwise);
            // empty segments are removed, so "/g//r1/" reads as g and r1.
            const char pathSeparatorChar = '/';
            string[] pathParts = path.Split(new[] { pathSeparatorChar }, StringSplitOptions.RemoveEmptyEntries);
            var model = _modelDraftStorage.GetSemanticModel(id, _session);

            var baseEntityId = new Guid(pathParts[0]);
            var entity = FindEntity(model, baseEntityId);

            var entityHierarchyDataFactory = new EntityHierarchyDataFactory(entity);
            var entityHierarchicalDataSourceView = new EntityHierarchicalDataSourceView(entityHierarchyDataFactory, pathSeparatorChar);
            var restPath = new List<string>();
            // The view expects paths rooted at "<BaseEntity>", so "g/r1/r2" is queried as
            // "<BaseEntity>/r1/r2".
            restPath.Add("<BaseEntity>");

            foreach (var pathPart in pathParts.Skip(1))
            {
                restPath.Add(pathPart);
            }

            var hierarchyData = entityHierarchicalDataSourceView.Select(String.Join(pathSeparatorChar.ToString(), restPath));
            EntityRelationshipContract root = new EntityRelationshipContract
            {
                BaseEntityId = baseEntityId
            };
            // Each returned item is walked up through its parents; IsAggregatesOnly becomes true
            // as soon as any role on that chain has Many or ManyRequired cardinality, and the walk
            // stops at that point or at a node with no parent role.
            foreach (var item in hierarchyData)
            {
                var aggregate = item;
                bool has = false;
                while (aggregate != null && aggregate.ParentRole != null && !has)
                {
                    if (aggregate.ParentRole.Cardinality == Cardinality.Many
                        || aggregate.ParentRole.Cardinality == Cardinality.ManyRequired)
                    {
                        has = true;
                    }

                    aggregate = aggregate.Parent;
                }

                // HasManyChildren looks only at the item's own parent role, while IsHidden is true
                // when either the entity or the role leading to it is hidden.
                var relationshipNode = new EntityRelationshipNode
                {
                    EntityId = item.Entity.Id,
                    IsAggregatesOnly = has,
                    Text = item.Name,
                    Path = item.Path,
                    HasManyChildren = item.ParentRole != null && HasManyCardinality(item.ParentRole.Cardinality),
                    IsHidden = item.Entity.Hidden || item.ParentRole != null && item.ParentRole.Hidden
                };
                root.RelatedEntities.Add(relationshipNode);
            }
            return root;
        }

        /// <summary>
        /// Every parameter of the entity is converted through CreateEntityProcedureUiParameter and
        /// the lazy sequence is materialized here.
        /// </summary>
        public EntityProcedureUiParameter[] GetEntityProcedureUiParameters(string id, Guid entityId)
        {
            var model = _modelDraftStorage.GetSemanticModel(id, _session);
            var entity = FindEntity(model, entityId);

            var result = CreateEntityProcedureUiParameters(model, entity.Parameters).ToArray();
            return result;
        }

        /// <inheritdoc />
        public void VerifyEntitySource(string id, NewEntityContract entityContract)
        {
            SemanticModel model = _modelDraftStorage.GetSemanticModel(id, _session);

            // A name clash is reported before any binding or schema work is done.
            var entityWithSameName = model.Entities.Find(entityContract.Name);
            if (entityWithSameName != null)
            {
                throw new DuplicateDocumentException(
                    String.Format("The entity with name '{0}' already exists.", entityContract.Name));
            }

            // Procedure parameter info is looked up in the model's data source view only for
            // stored procedure bindings; every other binding type passes null on.
            ProcedureParameterInfo[] procedureParameters = entityContract.BindingType == TableType.StoredProcedure ?
                GetProcedureParameterInfo(entityContract.Binding, model.DataSourceView) :
                null;

            ValidateEntitySchema(model, entityContract, procedureParameters);
        }

        /// <inheritdoc />
        public ExpressionResultsetSchemaContract GetEntitySourceResultsetSchema(string id, NewEntityContract entityContract)
        {
            SemanticModel model = _modelDraftStorage.GetSemanticModel(id, _session);

            ProcedureParameterInfo[] procedureParameters = entityContract.BindingType == TableType.StoredProcedure ?
                GetProcedureParameterInfo(entityContract.Binding, model.DataSourceView) :
                null;

            IEnumerable<ProcedureParameterDescription> procParameters;
            // Descriptions are built only when the contract carries parameters and the binding is
            // a stored procedure; in every other case an empty set is passed to the reader.
            procParameters = (entityContract.Parameters == null || procedureParameters == null) ?
                new ProcedureParameterDescription[0] :
                CreateProcedureParameterDescriptions(entityContract, procedureParameters);
            using IDataReader reader = GetSchemaDataReader(model,
                entityContract.BindingType,
                entityContract.Binding,
                entityContract.Query,
                procParameters,
                GetDataBehavior.Schema);
            // Only Column entries of the reader's schema are listed, using GetDataBehavior.Schema
            // so the source is asked for its shape.
            IEnumerable<Column> columns = reader.GetSchema().OfType<Column>();

            // The header holds four fixed captions, and each data row fills its cells in the same
            // order: name, size, data type name, nullability.
            ExpressionResultsetSchemaContract result = new ExpressionResultsetSchemaContract
            {
                HeadRow = new ExpressionResultsetSchemaHeadRow
                {
                    HeadCells = new[] {
                        SR.ColumnNameLabel,
                        SR.ColumnSizeLabel,
                        SR.ColumnDataTypeLabel,
                        SR.ColumnIsNullableLabel
                    }
                }
            };
            List<ExpressionResultsetSchemaDataRow> dataRows = new List<ExpressionResultsetSchemaDataRow>();
            foreach (Column col in columns)
            {
                dataRows.Add(new ExpressionResultsetSchemaDataRow
                {
                    ValueCells = new[] {
                        col.Name,
                        col.Size.ToString(),
                        col.DataType.FullName,
                        col.IsNullable.ToString()
                    }
                });
            }
            result.DataRows = dataRows.ToArray();
            return result;
        }

        public ExpressionResultsetSchemaContract GetEntitySourcePreviewData(string id, NewEntityContract entityContract)
        {
            SemanticModel model = _modelDraftStorage.GetSemanticModel(id, _session);

            ProcedureParameterInfo[] procedureParameters = entityContract.BindingType == TableType.StoredProcedure ?
                GetProcedureParameterInfo(entityContract.Binding, model.DataSourceView) :
                null;

            IEnumerable<ProcedureParameterDescription> procParameters;
            procParameters = (entityContract.Parameters == null || procedureParameters == null) ?
                new ProcedureParameterDescription[0] :
                CreateProcedureParameterDescriptions(entityContract, procedureParameters);

            using IDataReader reader = GetSchemaDataReader(model,
                entityContract.BindingType,
                entityContract.Binding,
                entityContract.Query,
                procParameters,
                GetDataBehavior.Preview);
            // The preview header lists the column names in schema order.
            var columns = reader.GetSchema().OfType<Column>().ToArray();

            var headRow = new ExpressionResultsetSchemaHeadRow()
            {
                HeadCells = columns.Select(c => c.Name).ToArray()
            };
            var dataRows = new List<ExpressionResultsetSchemaDataRow>();

            // The counter starts at 10, so at most ten rows are returned; Read is called before
            // the counter is tested, so once ten rows are taken one more row is read and not used.
            for (int iRow = 10; reader.Read() && iRow > 0; iRow--)
            {
                var valueCells = new string[reader.FieldCount];
                for (int iCol = 0; iCol < reader.FieldCount; iCol++)
                {
                    // A column whose field type is null is shown with the "[ Raw Data ]"
                    // placeholder instead of its value.
                    if (reader.GetFieldType(iCol) == null)
                    {
                        valueCells[iCol] = "[ Raw Data ]";
                    }
                    else
                    {
                        // Values are turned into text with plain ToString, so a DBNull cell
                        // becomes an empty string.
                        valueCells[iCol] = reader.GetValue(iCol).ToString();
                    }
                }
                dataRows.Add(new ExpressionResultsetSchemaDataRow()
                {
                    ValueCells = valueCells,
                });
            }

            return new ExpressionResultsetSchemaContract()
            {
                HeadRow = headRow,
                DataRows = dataRows.ToArray()
            };
        }

        /// <summary>
        /// The Select is deferred; each parameter is converted only when the caller enumerates the
        /// result.
        /// </summary>
        private IEnumerable<EntityProcedureUiParameter> CreateEntityProcedureUiParameters(SemanticModel model, IEnumerable<EntityParameter> entityParameters)
        {
            return entityParameters.Select(p => CreateEntityProcedureUiParameter(model, p));
        }

        public EntityProcedureUiParameter CreateEntityProcedureUiParameter(SemanticModel model, EntityParameter parameter)
        {
            // A NullNode becomes NullSpecialValue, any FunctionNode is shown as "UserContext."
            // followed by its user context key, and every other expression is evaluated and
            // converted with the invariant culture.
            Func<Expression, string> convertExpressionToUiValue = (Expression expr) =>
            {
                if (expr.Node is NullNode)
                    return NullSpecialValue;
                else
                {
                    if (expr.Node is FunctionNode parameterValue)
                    {
                        return "UserContext." + GrapeCity.Enterprise.Server.Semantic.Management.Controls.ModelEditorImpl.ExpressionHelper.GetUserContextKey(parameterValue);
                    }
                    return Convert.ToString(EvaluateExpression(expr, _modelEditorServiceProvider.EvaluationService),
                        System.Globalization.CultureInfo.InvariantCulture);
                }
            };

            // Turns a lookup reference into an attribute reference whose path is the base entity
            // id, each role id and then the attribute id, joined by '/'. It returns null when the
            // base entity, any role on the path, or the attribute cannot be found, so a broken
            // reference leaves AttributeReference unset.
            var convertLookupReferenceToUiValue = new System.Func<LookupReference, EntityProcedureUiAtributeReference>(
                (LookupReference lookup) =>
                {
                    var entity = FindItem<Entity>(model, lookup.BaseEntityId);
                    var invalidReferences = entity == null;

                    // For a base entity b, roles r1 and r2 and attribute a, the path built here
                    // becomes "b/r1/r2/a".
                    var path = new System.Text.StringBuilder(lookup.BaseEntityId.ToString() + "/");
                    foreach (RolePathItem rolePathItem in lookup.Reference.Path)
                    {
                        if (FindItem<Role>(model, rolePathItem.RoleId) == null)
                        {
                            invalidReferences = true;
                        }
                        path.Append(rolePathItem.RoleId.ToString() + "/");
                    }

                    var attributeId = lookup.Reference.Attribute.Id;
                    var attribute = FindItem<Attribute>(model, attributeId);
                    if (attribute == null)
                    {
                        invalidReferences = true;
                    }
                    path.Append(attributeId);

                    // The check waits until the whole path is built, so every role and the
                    // attribute are looked up before the reference is rejected.
                    if (invalidReferences)
                    {
                        return null;
                    }

                    var pathAsText = path.ToString();
                    // The attribute's values are fetched with the same path text that is returned,
                    // through LookupAttributeValues.
                    return new EntityProcedureUiAtributeReference
                    {
                        Name = attribute.Name,
                        Path = pathAsText,
                        Values = LookupAttributeValues(model, pathAsText)
                    };
                }
            );

            // Value is PromptSpecialValue whenever Prompt is not null, while IsSpecial tests
            // Prompt with IsNullOrEmpty; so an empty Prompt yields PromptSpecialValue without
            // making IsSpecial true by itself. A null AllowNull counts as false. ValidValuesDomain
            // is NONE with no valid values, LOOKUP when a lookup reference exists, and ENUMERATION
            // otherwise.
            var result = new EntityProcedureUiParameter
            {
                Name = parameter.Name,

                IsSpecial = (parameter.Value != null && (parameter.Value.Node is NullNode || parameter.Value.Node is FunctionNode)) || !String.IsNullOrEmpty(parameter.Prompt),
                Value = (parameter.Prompt != null) ? (PromptSpecialValue)
                    : ((parameter.Value != null) ? convertExpressionToUiValue(parameter.Value) : null),
                AllowNull = (parameter.AllowNull != null) && (bool)parameter.AllowNull,
                Prompt = parameter.Prompt,

                DefaultValue = new EntityProcedureUiParameterValue
                {
                    IsSpecial = (parameter.DefaultValue != null) && (parameter.DefaultValue.Node is NullNode || parameter.DefaultValue.Node is FunctionNode),
                    Value = (parameter.DefaultValue != null) ? convertExpressionToUiValue(parameter.DefaultValue) : null
                },
                ValidValuesDomain = parameter.ValidValues == null ? EntityProcedureUiParameterValidValuesDomain.NONE
                   : parameter.ValidValues.LookupReference != null ? EntityProcedureUiParameterValidValuesDomain.LOOKUP
                   : EntityProcedureUiParameterValidValuesDomain.ENUMERATION
            };

            // The lookup reference and the explicit value list are handled independently, so a
            // parameter that has both gets both filled.
            if (parameter.ValidValues != null)
            {
                if (parameter.ValidValues.LookupReference != null)
                {
                    var uiAttributeReference = convertLookupReferenceToUiValue(parameter.ValidValues.LookupReference);
                    if (uiAttributeReference != null)
                    {
                        result.AttributeReference = uiAttributeReference;
                    }
                }

                if (parameter.ValidValues.Values != null)
                {
                    // Each value and its label are converted separately; labels are always
                    // evaluated and written with the invariant culture, and an entry counts as
                    // special only when its value is a null or function expression.
                    result.ValidValues = new List<EntityProcedureUiParameterValue>(
                        parameter.ValidValues.Values.Select(x => new EntityProcedureUiParameterValue
                        {
                            Value = (x.Value != null) ? convertExpressionToUiValue(x.Value) : null,
                            Label = Convert.ToString(EvaluateExpression(x.Label, _modelEditorServiceProvider.EvaluationService),
                                    System.Globalization.CultureInfo.InvariantCulture),
                            IsSpecial = (x.Value != null) && (x.Value.Node is NullNode || x.Value.Node is FunctionNode)
                        }));
                }
            }

            return result;
        }
    }
}
