/*
 * Serves model-editor requests against a draft semantic model. Each public method first loads the
 * draft by id through the draft storage and the shared storage session, then reads or edits
 * entities, attributes and columns. Edit methods call SetModelChanged after inserting or
 * rebinding. Attribute creation validates the name, checks it is unique in the entity, and inserts
 * columns and attributes through the column and semantic-model data sources using the editor's
 * generator factory. Expression checks, schema and preview open a column-data reader on the
 * expression and turn its schema or rows into string cells.
 */
using GrapeCity.Enterprise.Server.Semantic.RestApi.DataContracts;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using GrapeCity.DataModel.SemanticModeling.Definition;
using GrapeCity.DataModel.SemanticModeling.Extensibility.Generation;
using GrapeCity.Enterprise.Server.Semantic.Management;
using GrapeCity.Enterprise.Server.Semantic.Management.Controls;
using GrapeCity.Enterprise.Server.Semantic.Management.Resources;
using GrapeCity.Enterprise.Server.Semantic.Migration;
using GrapeCity.Enterprise.Server.Semantic.RestApi.Data;
using GrapeCity.Enterprise.Server.Semantic.RestApi.ModelEditor;
using GrapeCity.Enterprise.Server.Semantic.RestApi.Servicing;
using GrapeCity.Enterprise.Storage.Facade;
using Attribute = GrapeCity.DataModel.SemanticModeling.Definition.Attribute;
using LogicalColumn = GrapeCity.DataModel.RelationalProvider.Definition.LogicalColumn;
using RelationalDefinition = GrapeCity.DataModel.SemanticModeling.RelationalModel.Definition;

namespace GrapeCity.Enterprise.Server.Semantic.RestApi.Handlers
{
    [MigrationInfo("ARS 12.2 release", "ars9.sln", "RestApi", "ModelEditorApi.cs")]
    public sealed partial class ModelEditorApi : IModelEditorApi
    {
        private const string NullSpecialValue = @"(null)";
        private const string PromptSpecialValue = @"(prompt)";
        /// <summary>
        /// Matches only strings with none of '&lt;', '&gt;', '[' or ']'; the '*' lets the empty
        /// string match too.
        /// </summary>
        private const string NameValidationPattern = "^[^<>\\[\\]]*$";
        /// <summary>
        /// Looser than the name pattern: only '&lt;' and '&gt;' are rejected, so "a[1]" passes here
        /// but not as a name.
        /// </summary>
        private const string DescriptionValidationPattern = "^[^<>]*$";
        private const string CollapseInRolesPropertyName = "CollapseInRoles";
        /// <summary>
        /// Resolves per-request services, here the user context provider that column inserts and
        /// reader queries need.
        /// </summary>
        private readonly IServiceProvider _serviceProvider;
        /// <summary>
        /// Holds the draft models keyed by id; every method reads its model from here and edits
        /// mark the draft changed here.
        /// </summary>
        private readonly IModelDraftStorage _modelDraftStorage;
        private readonly IModelEditorServiceProvider _modelEditorServiceProvider;
        /// <summary>
        /// The same session is passed on every draft storage call, so reads and change marks apply
        /// to one storage context.
        /// </summary>
        private readonly IStorageSession _session;

        public Guid[] AddEntityAttributeFromRelated(string id, Guid entityId, CyravexAddAttributeFromRelatedAttributeContract contract)
        {
            // Description is not checked against the description pattern on this path, only the
            // name.
            var semanticModel = this._modelDraftStorage.GetSemanticModel(id, this._session);

            var bindings = contract.BindingsPath;
            var name = contract.Name;
            var description = contract.Description;

            if (bindings == null) throw new ArgumentNullException(nameof(bindings));
            if (string.IsNullOrEmpty(name) || !_logicalTableAndColumnNamevalidationRegex.IsMatch(name))
                throw new ArgumentException(
                    SR.Exception_AttributeNameIsRequiredAndShouldNotContainSpecialCharacters, "name");

            // Uniqueness is checked only within this entity's attributes, by exact name lookup.
            var entity = semanticModel.FindItem<Entity>(entityId);
            // The duplicate check is done once before the loop. At most one pair may match, so the
            // loop creates at most one attribute with this checked name.
            if (entity.Attributes.Find(name) != null ||
                bindings.Split(':').Count(p => _bindingPathRegex.IsMatch(p)) > 1)
                throw new Exception(SR.Exception_AttributeNameIsNotUnique);

            var result = new List<Guid>();
            // The matching ':'-separated pair becomes one new attribute with the given name
            // and description. Pairs that do not match the binding pattern are skipped. If none
            // match, the result is empty, but the model is still marked changed.
            var pairs = bindings.Split(':');
            // Each pair is expected as "path" plus "attributeId" groups of the binding regex; the
            // path is a comma-separated list of role ids leading from this entity to the related
            // one.
            foreach (var pair in pairs)
            {
                var matcher = _bindingPathRegex;
                var match = matcher.Match(pair);
                if (!match.Success)
                    continue;

                var path = match.Groups["path"].Value;
                var attributeId = match.Groups["attributeId"].Value;

                // Splitting an empty path gives one empty element (""), which the next check turns
                // into an empty array meaning the attribute comes from this entity itself; "r1,r2"
                // gives two role ids walked in order.
                var relatedRolesIds = path.Split(',');
                if (relatedRolesIds.Length == 1 && string.IsNullOrEmpty(relatedRolesIds[0]))
                    relatedRolesIds = new string[0];

                // A fresh id is made for the matching pair and returned in the result.
                var attributeIdValue = Guid.NewGuid();
                // InsertAttribute returns the model to keep using, so the variable is reassigned
                // before the next pair or the change mark.
                semanticModel = SemanticModelDataSource.InsertAttribute(
                    this._modelEditorServiceProvider.GeneratorFactory,
                    semanticModel,
                    entityId.ToString(),
                    relatedRolesIds,
                    attributeId,
                    name,
                    description,
                    attributeIdValue);

                result.Add(attributeIdValue);
            }

            this._modelDraftStorage.SetModelChanged(id, this._session);

            return result.ToArray();
        }

        /// <summary>
        /// Creates a calculated column from the expression and then an attribute bound to it; the
        /// returned id is looked up by name afterward, which relies on the uniqueness check above.
        /// </summary>
        public Guid AddEntityAttributeFromDataField(string id, Guid entityId, CyravexAddAttributeFromDataFieldContract contract)
        {
            string name = contract.Name;
            string description = contract.Description;
            string expression = contract.Expression;
            var semanticModel = this._modelDraftStorage.GetSemanticModel(id, this._session);

            if (string.IsNullOrEmpty(name) || !_logicalTableAndColumnNamevalidationRegex.IsMatch(name))
                throw new ArgumentException(
                    SR.Exception_AttributeNameIsRequiredAndShouldNotContainSpecialCharacters, "name");

            if (!string.IsNullOrEmpty(description) && !_stringValidationExpressionRegex.IsMatch(description))
                throw new ArgumentException(
                    SR.Exception_AttributeDescriptionShouldNotContainSpecialCharacters, "description");

            var entity = semanticModel.FindItem<Entity>(entityId);

            if (entity.Attributes.Find(name) != null)
                throw new Exception(SR.Exception_AttributeNameIsNotUnique);

            var contextProvider = _serviceProvider.GetSvc<IUserContextProvider>();

            var gf = this._modelEditorServiceProvider.GeneratorFactory;
            // The column is inserted first because the attribute binding below needs its id; the
            // true flag here differs from the false used when saving from a SQL expression.
            var columnId = ColumnsDataSource.InsertColumn(gf, contextProvider, semanticModel, entityId.ToString(), name, expression, true, description);
            SemanticModelDataSource.InsertAttribute(gf, semanticModel, entityId.ToString(),
                columnId, name, description);

            this._modelDraftStorage.SetModelChanged(id, this._session);

            // Find(name) cannot miss here in normal flow, because the name was unique before the
            // insert and the attribute was just added under it.
            return entity.Attributes.Find(name).Id;
        }

        /// <summary>
        /// Either updates an existing attribute (non-empty AttributeId that resolves) or creates a
        /// new one; returns true when anything was written, false when the input equals what is
        /// stored.
        /// </summary>
        public bool SaveEntityAttributeFromSQLExpression(string id, Guid entityId, CyravexSaveAttributeFromSQLExpressionContract contract)
        {
            bool isChangedFlag = false;

            string name = contract.Name;
            Guid attributeId = contract.AttributeId;
            // A null description is treated as empty, so the length check below is null-safe.
            string description = contract.Description ?? "";
            string expression = contract.Expression;
            var semanticModel = this._modelDraftStorage.GetSemanticModel(id, this._session);

            if (string.IsNullOrEmpty(name) || !_logicalTableAndColumnNamevalidationRegex.IsMatch(name))
                throw new ArgumentException(
                    SR.Exception_AttributeNameIsRequiredAndShouldNotContainSpecialCharacters, "name");

            if (description.Length > 0 && !_stringValidationExpressionRegex.IsMatch(description))
                throw new ArgumentException(
                    SR.Exception_AttributeDescriptionShouldNotContainSpecialCharacters, "description");

            isChangedFlag = false;

            var entity = semanticModel.FindItem<Entity>(entityId);
            // Guid.Empty means "create new" and skips the lookup; a non-empty id that finds
            // nothing also falls into the create branch.
            var attribute = attributeId == Guid.Empty
                ? null
                : semanticModel.FindItem<Attribute>(attributeId);

            if (attribute != null)
            {
                // Check whether expression was updated
                var col = attribute.GetAttributeColumn();
                if (col == null)
                    throw new InvalidOperationException($"Unable to resolve column for attribute '{attributeId}'.");

                var lc = col as LogicalColumn;
                // A logical column is compared by its expression text, any other column by its
                // element name; e.g. an attribute bound to physical column "Price" with expression
                // "Price" counts as unchanged.
                bool isExpressionUpdatedFlag = lc != null ? (lc.ExpressionText != expression) : (col.ElementName != expression);
                if (!isExpressionUpdatedFlag)
                {
                    // With the expression unchanged, only name and description can differ, so the
                    // column is left in place.
                    if (name != attribute.Name ||
                        description != attribute.Description)
                    {
                        attribute.Name = name;
                        attribute.Description = description;

                        UpdateModel(semanticModel);
                        isChangedFlag = true;
                    }
                    else
                    {
                        // The expression, name and description all equal the stored values, so
                        // nothing changed.
                        isChangedFlag = false;
                    }

                    return isChangedFlag;
                }

                // A changed expression replaces the column: the old one is removed by its database
                // column name, and a new one is inserted below and rebound.
                ColumnsDataSource.DeleteColumn(semanticModel, entityId, col.DbColumnName);
            }
            else
            {
                // Only new attributes are checked for a duplicate name; renaming an existing
                // attribute here does not run this check.
                if (entity.Attributes.Find(name) != null)
                    throw new Exception(SR.Exception_AttributeNameIsNotUnique);
            }

            var gf = this._modelEditorServiceProvider.GeneratorFactory;
            var contextProvider = _serviceProvider.GetSvc<IUserContextProvider>();
            var columnId = ColumnsDataSource.InsertColumn(gf, contextProvider, semanticModel, entityId.ToString(), name, expression, false, description);
            // An existing attribute keeps its id and gets the new name, description and a binding
            // to the new column; a new one is inserted with them.
            if (attribute != null)
            {
                attribute.Name = name;
                attribute.Description = description;
                attribute.Binding = new ColumnBinding(columnId);
            }
            else
            {
                semanticModel = SemanticModelDataSource.InsertAttribute(gf, semanticModel, entityId.ToString(), columnId, name, description);
            }

            UpdateModel(semanticModel);

            this._modelDraftStorage.SetModelChanged(id, this._session);

            isChangedFlag = true;
            return isChangedFlag;
        }

        public EntityTreeContract GetEntityAttributesTree(string id, Guid entityId, string path)
        {
            // Builds the attribute tree for the entity, expanded along the given path, with the
            // builder's default filters.
            var semanticModel = this._modelDraftStorage.GetSemanticModel(id, this._session);

            var tree = new EntityTreeBuilder(semanticModel)
                .CreateTree(entityId, path);

            return tree;
        }

        /// <summary>
        /// Returns nothing; it succeeds when the expression can be queried and read, and any
        /// exception from building or reading the query reaches the caller as the failure.
        /// </summary>
        public void VerifyExpression(string id, Guid entityId, string expression)
        {
            var semanticModel = this._modelDraftStorage.GetSemanticModel(id, this._session);
            var userContext = this._serviceProvider.GetSvc<IUserContextProvider>();

            // NoData asks for no rows, so only the query's validity is exercised, not its data.
            using (var reader = ColumnsDataSource.GetColumnData(
                semanticModel,
                entityId.ToString(),
                isBinding: false,
                resultKey: "Expression",
                expression: expression,
                getDataIncludeData: GetDataBehavior.NoData,
                userContextProvider: userContext))
            {
                reader.Read();
            }
        }

        public ExpressionResultsetSchemaContract GetExpressionResultsetSchema(string id, Guid entityId, string expression)
        {
            var semanticModel = this._modelDraftStorage.GetSemanticModel(id, this._session);
            var userContext = this._serviceProvider.GetSvc<IUserContextProvider>();

            using (var reader = ColumnsDataSource.GetColumnData(semanticModel, entityId.ToString(), isBinding: false, resultKey: "Expression", expression: expression, getDataIncludeData: GetDataBehavior.NoData, userContextProvider: userContext))
            {
                // Only relational column entries of the schema are kept; one data row is built per
                // column.
                var columns = reader.GetSchema().OfType<RelationalDefinition.Column>();
                return new ExpressionResultsetSchemaContract
                {
                    HeadRow = new ExpressionResultsetSchemaHeadRow
                    {
                        HeadCells = new[]
                        {
                            SR.ColumnNameLabel,
                            SR.ColumnSizeLabel,
                            SR.ColumnDataTypeLabel,
                            SR.ColumnIsNullableLabel,
                        }
                    },
                    DataRows = (from column in columns
                                select new ExpressionResultsetSchemaDataRow
                                {
                                    // Cells are in the same order as the four header labels: name,
                                    // size, data type name, nullability.
                                    ValueCells = new[]
                                                 {
                                                     column.Name,
                                                     column.Size.ToString(),
                                                     column.DataType.Name,
                                                     column.IsNullable.ToString(),
                                                 }
                                })
                                .ToArray()
                };
            }
        }

        /// <summary>
        /// Unlike the schema call, the header is the result's own column names and the rows are
        /// real preview data.
        /// </summary>
        public ExpressionResultsetSchemaContract GetExpressionPreviewData(string id, Guid entityId, string expression)
        {
            var semanticModel = this._modelDraftStorage.GetSemanticModel(id, this._session);
            var userContext = this._serviceProvider.GetSvc<IUserContextProvider>();

            using (var reader = ColumnsDataSource.GetColumnData(semanticModel, entityId.ToString(), isBinding: false, resultKey: "Expression", expression: expression, getDataIncludeData: GetDataBehavior.Preview, userContextProvider: userContext))
            {
                var columns = reader.GetSchema().OfType<RelationalDefinition.Column>().ToArray();
                var headRow = new ExpressionResultsetSchemaHeadRow
                {
                    HeadCells = columns.Select(c => c.Name).ToArray(),
                };

                var dataRows = new List<ExpressionResultsetSchemaDataRow>();

                // Caps the preview at ten rows; Read is evaluated before the counter, so once i
                // reaches 0 the reader has advanced one further row that is not added.
                for (int i = 10; reader.Read() && i > 0; i--)
                {
                    var cells = new string[reader.FieldCount];
                    // Every value is turned into text with ToString, using each value's own
                    // default formatting.
                    for (int j = 0; j < reader.FieldCount; j++) cells[j] = reader.GetValue(j).ToString();
                    dataRows.Add(new ExpressionResultsetSchemaDataRow { ValueCells = cells });
                }

                return new ExpressionResultsetSchemaContract
                {
                    HeadRow = headRow,
                    DataRows = dataRows.ToArray(),
                };
            }
        }

        /// <summary>
        /// Object-typed attributes are always left out; the two nullable flags only override the
        /// builder's defaults when the caller supplies them.
        /// </summary>
        public AttributeListContract GetAttributeList(string id, Guid entityId, bool? isDeletePermitted, bool? isAggregatesOnly)
        {
            var semanticModel = this._modelDraftStorage.GetSemanticModel(id, this._session);

            var builder = new AttributeListBuilder(semanticModel);
            builder.AttributeFilter = attr => attr.DataType != DataType.Object;

            if (isDeletePermitted.HasValue)
                builder.IsDeletePermitted = isDeletePermitted.Value;
            if (isAggregatesOnly.HasValue)
                builder.IsAggregatesOnly = isAggregatesOnly.Value;

            var contract = builder.CreateList(entityId);
            return contract;
        }

        public AttributeFormatsContract GetAvailableAttributeFormats(string id, Guid entityId, Guid attributeId)
        {
            var semanticModel = this._modelDraftStorage.GetSemanticModel(id, this._session);

            var entity = FindEntity(semanticModel, entityId);
            var attribute = this.GetAttribute(entity, attributeId);

            // A fixed-format attribute offers its own format as the single choice, used as both
            // display and format string.
            if (attribute.HasFixedFormat())
            {
                return new AttributeFormatsContract
                {
                    IsFixedFormat = true,
                    AvailableFormats = new List<AttributeFormatMapping>() {
                        new AttributeFormatMapping
                        {
                            DisplayString = attribute.Format,
                            FormatString = attribute.Format,
                        }
                   }
                };
            }

            var result = new AttributeFormatsContract
            {
                IsFixedFormat = false,
                AvailableFormats = new FormatProvider(attribute.DataCulture ?? CultureInfo.CurrentCulture)
                    .GetFormats(attribute.DataType)
                    .ToList()
            };

            // No formats, or only the general "g" format, leaves nothing to choose, so the result
            // is reported as fixed; e.g. a single "g" entry gives IsFixedFormat true.
            if (result.AvailableFormats.Count == 0 ||
                result.AvailableFormats.Count == 1 && result.AvailableFormats.First().FormatString == "g")
                result.IsFixedFormat = true;

            return result;
        }

        public void VerifyAttributeFormat(string id, Guid attributeId, string format)
        {
            var semanticModel = this._modelDraftStorage.GetSemanticModel(id, this._session);

            var attribute = attributeId == Guid.Empty
                ? null
                : semanticModel.FindItem<Attribute>(attributeId);

            // A missing or Guid.Empty attribute id ends here with an exception before any format
            // is tried.
            if (attribute == null)
                throw new Exception(SR.Exception_AttributeNameIsNotUnique);

            VerifyFormat(attribute, format);
        }

        private static void VerifyFormat(Attribute attribute, object value)
        {
            // The cast requires a string; the only caller here passes the format string.
            string attributeFormat = (string)value;

            // A null or empty format is accepted without any check.
            if (string.IsNullOrEmpty(attributeFormat))
                return;

            try
            {
                // Each supported type formats a sample value with the given format, so a format
                // the runtime rejects raises FormatException; other data types are rejected
                // outright.
                switch (attribute.DataType)
                {
                    case DataType.DateTime:
                        DateTimeVal.ToString(attributeFormat);
                        break;
                    case DataType.Decimal:
                        (1.23m).ToString(attributeFormat);
                        break;
                    case DataType.Double:
                        (1.23).ToString(attributeFormat);
                        break;
                    case DataType.Int64:
                        (123).ToString(attributeFormat);
                        break;
                    default:
                        throw new FormatException();
                }
            }
            catch (FormatException)
            {
                // Every FormatException, including the one for unsupported data types, becomes the
                // same ArgumentException.
                throw new ArgumentException("The provided format is not supported.");
            }
        }


        public IEnumerable<GrapeCity.Enterprise.Server.Semantic.RestApi.Data.ColumnContract> GetEntityColumns(string id, string entityId)
        {
            // An empty entity id returns no columns without loading the draft.
            if (string.IsNullOrEmpty(entityId))
            {
                return Enumerable.Empty<GrapeCity.Enterprise.Server.Semantic.RestApi.Data.ColumnContract>();
            }

            var semanticModel = this._modelDraftStorage.GetSemanticModel(id, this._session);
            // The table is resolved for the entity first, and its binding selects the columns in
            // the model's data source view.
            var tableInfo = TablesDataSource.SelectTable(this._modelEditorServiceProvider.GeneratorFactory, semanticModel, entityId);
            var userContext = this._serviceProvider.GetSvc<IUserContextProvider>();

            var columns = ColumnsDataSource.SelectColumns(semanticModel.DataSourceView, tableInfo.Binding, userContext);
            return columns;
        }

        /// <summary>
        /// 获取存储过程输入参数数值,如果是存储过程输入参数,则给出存储过程相关联参数及基实体列表,如果不是输入参数,则列出所有实体列表.
        /// </summary>
        /// <param name="id">模型应用对象编号</param>
        /// <param name="binding">存储过程绑定关系</param>
        /// <param name="parameterName">存储过程输入参数名称</param>
        /// <param name="path">当前元素实体树路径</param>
        /// <returns>存储过程输入参数数值,如果是存储过程输入参数,则给出存储过程相关联参数及基实体列表,如果不是输入参数,则列出所有实体列表</returns>
        public EntityTreeContract GetDatabaseValueForProcedureParameter(string id, string binding, string parameterName, string path)
        {
            // The incoming name is converted before being compared with the procedure's parameter
            // names.
            parameterName = ConvertFromParameterInputId(parameterName);
            var semanticModel = this._modelDraftStorage.GetSemanticModel(id, this._session);
            var procedure = ProcedureDataSource.SelectProcedure(this._modelEditorServiceProvider.GeneratorFactory, this._serviceProvider.GetSvc<IUserContextProvider>(), semanticModel.DataSourceView, binding);

            // A missing procedure or an unknown parameter leaves parameter null.
            var parameter = procedure?.Parameters.FirstOrDefault(x => x.Name == parameterName);

            var builder = new EntityTreeBuilder(semanticModel);
            // With a matching parameter, only non-aggregate attributes whose semantic type equals
            // the parameter's mapped type are offered; without one, attributes are not filtered.
            if (parameter != null)
                builder.AttributeFilter = a => !a.IsAggregate && a.DataType == GetParameterSemanticType(parameter.DataType);


            // Excludes entities with an empty id and entities that have any parameter whose value
            // is null.
            Predicate<Entity> entityFilter =
                e => e.Id != Guid.Empty && e.Parameters.All(x => x.Value != null);
            // Roles are kept only when the entity they lead to passes the same entity filter, so
            // hidden entities cannot be reached through relations.
            builder.RoleFilter = r => entityFilter(r.RelatedEntity);
            builder.EntityFilter = entityFilter;

            // Guid.Empty as the root asks the builder for the tree across entities rather than
            // under one entity, along the given path.
            var tree = builder.CreateTree(Guid.Empty, path);

            return tree;
        }
    }
}
