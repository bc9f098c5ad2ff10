/*
 * Adds calculated columns to a data analysis model in rounds that follow their dependency order.
 * Process has a JsonToDaxBuilder collect the date-variant columns and the calculated-column custom
 * attributes the aggregation model uses, then asks ExpressionDependencyResolver for the
 * expressions whose dependencies are already in place. Each round's columns are gathered into an
 * ICalculatedColumnCollection. For each entity named there, the columns become an AddColumns DAX
 * expression over that entity. That expression is compiled by GcDaxEngine and run through
 * QueryModelActuator. The resulting query and data fields are written back onto the entity's
 * binding and attributes. The model is changed in place and then returned.
 */
using GrapeCity.Enterprise.Analysis.Modeling.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Internal;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DAX;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DaxEngine;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataAnalysisModelAdapter;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataModel.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.ExecutionEngine;
using GrapeCity.Enterprise.Analysis.Modeling.Query.JsonToDaxEngine;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Model;
using GrapeCity.Enterprise.AnalysisService.Facade;
using System;
using System.Collections.Generic;
using System.Linq;
using IEntity = GrapeCity.Enterprise.Analysis.Modeling.Abstractions.IEntity;

namespace GrapeCity.Enterprise.Analysis.Modeling.Processor
{
    public class CalculatedColumnPreprocessor
    {
        private readonly Func<string, IEnumerable<IEnumerable<string>>> _decompress;

        public CalculatedColumnPreprocessor(Func<string, IEnumerable<IEnumerable<String>>> decompress = null)
        {
            _decompress = decompress;
        }

        /// <summary>
        /// Round loop: for example, if A references B, round one adds B, round two adds A, and
        /// round three finds nothing and stops. Each round updates the model before the next builds
        /// its context, so later expressions compile against entities that already carry earlier
        /// columns.
        /// </summary>
        public IDataAnalysisModel Process(IDataAnalysisModel model, IPathFinder pathFinder, AggregationModel aggregationModel, IReadOnlyDictionary<string, object> extensiveConfigs)
        {
            var jsonToDaxBuilder = new JsonToDaxBuilder(new AnalysisModelContext(model, pathFinder),
                    10000);

            // The date-variant columns seed the first round's collection, so they are applied
            // together with the first batch of independent expressions.
            var calculatedColumns = jsonToDaxBuilder.GetDateVariantColumns(aggregationModel, extensiveConfigs);
            var usedCustomAttrs = jsonToDaxBuilder.GetUsedCustomAttributes(aggregationModel, extensiveConfigs, CustomAttributeTypeEnum.CalculatedColumn);
            var resolver = ExpressionDependencyResolver.Create(GetCustomAttributeExts(aggregationModel, extensiveConfigs), usedCustomAttrs);
            ICalculatedColumnCollection calculatedEntityAdd = calculatedColumns;

            while (true)
            {
                var indexColumns = resolver.ExtractIndependentExpression();

                foreach (var indexColumn in indexColumns)
                {
                    calculatedEntityAdd.AddCalculatedColumn(indexColumn.TableName, indexColumn.ColumnName, indexColumn.Expression);
                }

                // This runs even when the round produced no expressions, so date-variant columns
                // are still applied when no custom attribute resolves.
                Process(model, pathFinder, calculatedEntityAdd.CalculatedEntities);

                if (!indexColumns.Any())
                {
                    break;
                }

                // A fresh collection keeps columns added in earlier rounds from being added to
                // their entities a second time.
                calculatedEntityAdd = ICalculatedColumnCollection.Create();
            }

            // Anything still held by the resolver never reached zero dependencies. Those
            // expressions are listed as 'Table'[Column] in the exception.
            if (resolver.UnRresolvedExpressions.Any())
            {
                throw new InvalidOperationException($"Calculated columns[{string.Join(',', resolver.UnRresolvedColumns)}] has circular references");
            }

            return model;
        }

        /// <summary>
        /// Skips entities that have no columns, and entities whose name the path finder cannot
        /// resolve, without raising an error.
        /// </summary>
        private IDataAnalysisModel Process(IDataAnalysisModel model, IPathFinder pathFinder, IEnumerable<ICalculatedEntity> calEntitys)
        {
            foreach (var calEntity in calEntitys)
            {
                if (calEntity.CalculatedColumns.Any())
                {
                    var modelEnt = pathFinder.FindEntityByName(calEntity.Name);
                    if (modelEnt != null)
                    {
                        AddCalculatedColumns(modelEnt, calEntity.CalculatedColumns, model, pathFinder);
                    }
                }
            }

            return model;
        }

        /// <summary>
        /// Builds AddColumns(entity, "name", expression, ...) as the table expression of a DAX
        /// query. It compiles that query against a new context over the current model and turns the
        /// compiled table into a query result.
        /// </summary>
        private void AddCalculatedColumns(IEntity modelEnt, IEnumerable<ICalculatedColumn> calCols, IDataAnalysisModel model, IPathFinder pathFinder)
        {
            var createStatement = CreateAddColumnStatement(modelEnt, calCols);

            DaxQueryStatement statement = new DaxQueryStatement()
            {
                TableExpression = createStatement
            };

            AnalysisModelContext context = new AnalysisModelContext(model, pathFinder);
            GcDaxEngine daxEngine = new GcDaxEngine(context);
            QueryTable queryTable = daxEngine.Build(statement);

            QueryModelActuator actuator = new QueryModelActuator(context);
            var queryResult = actuator.BuildQueryModel(queryTable);

            // The cast yields null for IEntity implementations other than Entity, and UpdateEntity
            // then leaves those entities unchanged.
            UpdateEntity(modelEnt as Entity, queryResult);
        }

        private void UpdateEntity(Entity modelEnt, QueryResult queryResult)
        {
            if (modelEnt == null)
            {
                return;
            }

            // The entity is rebound to the generated AddColumns query, so its data now comes from
            // that calculated query.
            modelEnt.Binding = queryResult.Query;
            modelEnt.BindingType = EntityBindingType.Calculated;

            foreach (var dataField in queryResult.DataFields)
            {
                // Matches on the last dot-separated part of the alias, using IEquals. For example,
                // alias "Sales.Profit" matches an attribute named "Profit". Existing attributes
                // are only rebound to the field's column name.
                var attr = modelEnt.Attributes.FirstOrDefault((attr) => StringCompareExtersion.IEquals(attr.Name, dataField.Alias.Split('.', StringSplitOptions.RemoveEmptyEntries).LastOrDefault()));
                if (attr != null)
                {
                    (attr as GrapeCity.Enterprise.Analysis.Modeling.Internal.Attribute).Binding = dataField.Name;
                    (attr as GrapeCity.Enterprise.Analysis.Modeling.Internal.Attribute).BindingType = AttributeBindingType.Column;
                }
                else
                {
                    // New attributes keep the whole alias as their name, for example
                    // "Sales.Profit", unlike the shortened form used for matching.
                    var newAttr = CreateAttribute(dataField);
                    newAttr.OwnerEntity = modelEnt;
                    modelEnt.Attributes.Add(newAttr);
                }
            }
        }

        /// <summary>
        /// Creates a nullable, non-unique, visible column attribute with a new GUID id. Its logical
        /// type is derived from the field's CLR type through ToModelType.
        /// </summary>
        private GrapeCity.Enterprise.Analysis.Modeling.Internal.Attribute CreateAttribute(GrapeCity.Enterprise.Analysis.Modeling.Query.DataProvider.Abstractions.DataField dataField)
        {
            return new GrapeCity.Enterprise.Analysis.Modeling.Internal.Attribute()
            {
                Binding = dataField.Name,
                BindingType = AttributeBindingType.Column,
                Id = Guid.NewGuid().ToString(),
                Name = dataField.Alias,
                IsNullable = true,
                IsUnique = false,
                IsHidden = false,
                DataType = dataField.Type.ToModelType(),
                CLRDataTypeName = dataField.Type.FullName,
                IsDate = false
            };
        }

        private DaxExpressionItem CreateAddColumnStatement(IEntity modelEnt, IEnumerable<ICalculatedColumn> calCols)
        {
            var columns = ConstructAddColumnAeguments(calCols);

            return CreateAddColumnStatement(modelEnt.Name, columns);
        }

        /// <summary>
        /// Produces the name and expression arguments as alternating pairs, lazily. For example,
        /// columns Profit and Margin yield "Profit", its expression, "Margin", its expression. Each
        /// name is wrapped in double quotes so it is read as a DAX string literal.
        /// </summary>
        private IEnumerable<DaxExpressionItem> ConstructAddColumnAeguments(IEnumerable<ICalculatedColumn> calCols)
        {
            foreach (var calCol in calCols)
            {
                yield return new DaxExpressionItem(@$"""{calCol.Name}""", DaxExpressionType.String);
                yield return calCol.Expression;
            }
        }
        private DaxExpressionItem CreateAddColumnStatement(string entityName, IEnumerable<DaxExpressionItem> columns)
        {
            var entity = new DaxExpressionItem(entityName, DaxExpressionType.TableExpression);

            // The entity table must come first, because AddColumns takes the table before the name
            // and expression pairs.
            var arguments = new[] { entity }.Concat(columns);
            return new DaxExpressionItem("AddColumns", DaxExpressionType.Function, arguments);
        }

        /// <summary>
        /// Without extension configs, each custom attribute's Definition is parsed with DaxParser,
        /// given the full custom attribute list. With configs, only a "CustomAttributeExt" entry
        /// that is exactly a List&lt;CustomAttributeExt&gt; is used. Any other value gives an empty
        /// list rather than falling back to parsing.
        /// </summary>
        private List<CustomAttributeExt> GetCustomAttributeExts(AggregationModel aggregationModel, IReadOnlyDictionary<string, object> extensionInfo)
        {
            if (extensionInfo == null)
            {
                if (aggregationModel.CustomAttributes?.Any() == true)
                {
                    return aggregationModel.CustomAttributes.Select(x => new CustomAttributeExt
                    {
                        TableName = x.TableName,
                        ColumnId = x.ColumnId,
                        Type = x.Type,
                        Expression = DaxParser.ParseExpression(x.Definition, true, aggregationModel.CustomAttributes.ToList())
                    }).ToList();
                }
                return new List<CustomAttributeExt>();
            }

            if (extensionInfo.TryGetValue("CustomAttributeExt", out var customAttrs))
            {
                if (customAttrs is List<CustomAttributeExt> attrs)
                {
                    return attrs;
                }
            }

            return new List<CustomAttributeExt>();
        }
    }
}
