/*
 * Turns an aggregation request, given as JSON text or as a parsed AggregationModel, into DAX query
 * tables, with raw-table queries first and pivot queries after. Build can first check that every
 * referenced non-custom column exists in the model context. It then hands the raw and pivot
 * models, the custom attribute extensions, the shared filters and a rebuilt extension dictionary
 * to separate raw and pivot builders. Each builder result goes through one shared visitor and is
 * wrapped in a Table that carries its model id and handler.
 */
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataModel.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DAX;
using GrapeCity.Enterprise.AnalysisService.Facade;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.JsonToDaxEngine
{
    /// <summary>
    /// JSON to DAX construction
    /// </summary>
    public class JsonToDaxBuilder
    {
        private readonly ILoggerFactory _loggerFactory;

        private readonly IModelContext _modelContext;
        /// <summary>
        /// Passed unchanged to both the raw and pivot builders.
        /// </summary>
        private readonly int _maxDataPoint;
        private readonly ILogger _logger;
        private readonly PreprocessorHelper _preprocessorHelper;

        /// <summary>
        /// The builder constructor
        /// </summary>
        /// <param name="modelContext">Logical model definition</param>
        public JsonToDaxBuilder(IModelContext modelContext, int maxDataPoint, ILoggerFactory loggerFactory = null)
        {
            _loggerFactory = loggerFactory;
            _modelContext = modelContext;
            _maxDataPoint = maxDataPoint;
            _logger = loggerFactory?.CreateLogger(GetType()) ?? NullLogger.Instance;
            _preprocessorHelper = new PreprocessorHelper(loggerFactory);
        }

        /// <summary>
        /// Build a Json string as DAX tables, every table describes a query
        /// </summary>
        public IEnumerable<ITable> Build(string jsonString, IReadOnlyDictionary<string, object> extensionInfo)
        {
            // Parsing comes before validation, so malformed JSON fails in FromJson before any
            // model check runs.
            var model = AggregationModel.FromJson(jsonString);
            return Build(model, extensionInfo);
        }

        /// <summary>
        /// Build a json model as DAX tables, every table describes a query
        /// </summary>
        public IEnumerable<ITable> Build(AggregationModel aggregationModel, IReadOnlyDictionary<string, object> extensionInfo)
        {
            // Validation runs before either builder is created, so a missing entity or attribute
            // throws before any DAX is produced.
            ValidateIntegrity(aggregationModel, extensionInfo);
            var tables = new List<ITable>();
            // Null Pivots or Tables become empty arrays, so the builders receive empty lists
            // instead of null.
            var pivotModels = aggregationModel.Pivots ?? new PivotModel[0];
            var rawModels = aggregationModel.Tables ?? new RawModel[0];

            var customAttributeExts = Helper.GetCustomAttributeExts(aggregationModel, extensionInfo);

            // One visitor instance is reused for every raw and pivot result.
            var visitor = new VisitDaxElement();

            // Each builder result is a tuple: Item1 is the model id, only the first element of
            // Item2 is visited as the table expression, and Item3 becomes the table's handler.
            var rawTables = new RawTablesDaxBuilder(rawModels.ToList(), customAttributeExts, aggregationModel.Filters,
                    ReBuildExtensionDict(aggregationModel, extensionInfo), _modelContext, _loggerFactory, _maxDataPoint)
                .Build()
                .Select(x =>
                {
                    var item = visitor.Visit(x.Item2[0]);

                    var table = Package(TableType.RawTable, x.Item1, item, null, null);
                    table.Handler = x.Item3;
                    return table;
                });

            // AddRange enumerates the lazy Select at once, so all raw tables are built and visited
            // before the pivot builder is constructed.
            tables.AddRange(rawTables);
            var pivotTables =
                new PivotTablesDaxBuilder(pivotModels.ToList(), customAttributeExts, aggregationModel.Filters,
                        ReBuildExtensionDict(aggregationModel, extensionInfo), _modelContext, _loggerFactory, _maxDataPoint)
                    .Build()
                    .Select(x =>
                    {
                        var item = visitor.Visit(x.Item2[0]);

                        // Passes no order-by or start-at, the same as the raw branch does
                        // explicitly.
                        var table = Package(TableType.PivotTable, x.Item1, item);
                        table.Handler = x.Item3;
                        return table;
                    });

            tables.AddRange(pivotTables);
            return tables;
        }

        /// <summary>
        /// Delegates to the preprocessor helper, the same one ValidateIntegrity uses to collect
        /// needed columns.
        /// </summary>
        public ICalculatedColumnCollection GetDateVariantColumns(AggregationModel model, IReadOnlyDictionary<string, object> extensionInfo)
        {
            return _preprocessorHelper.GetDateVariantColumns(model, extensionInfo);
        }

        public List<CustomAttributeExt> GetUsedCustomAttributes(AggregationModel model, IReadOnlyDictionary<string, object> extensionInfo,
            CustomAttributeTypeEnum typeEnum = CustomAttributeTypeEnum.Default)
        {
            return _preprocessorHelper.GetUsedCustomAttributes(model, extensionInfo, typeEnum);
        }

        /// <summary>
        /// Copies the caller's entries and adds the two original-column flags and the provider
        /// name. Dictionary.Add is used, so a caller entry with any of those three keys makes this
        /// throw ArgumentException. Each call makes a fresh dictionary, so the raw and pivot
        /// builders do not share one.
        /// </summary>
        private Dictionary<string, object> ReBuildExtensionDict(AggregationModel aggregationModel,
            IReadOnlyDictionary<string, object> extensionInfo)
        {
            var obj = new Dictionary<string, object>();
            if (extensionInfo != null)
            {
                foreach (var (key, value) in extensionInfo)
                {
                    obj.Add(key, value);
                }
            }

            // With _useAsOriginalColumn true, both flags are true only if no pivot has a
            // CalcValues entry of type CustomAttribute. For example, a single pivot with one
            // CustomAttribute calc value sets both flags to false. Raw tables are not inspected.
            if (_useAsOriginalColumn)
            {
                var hasCustomAttribute = aggregationModel.Pivots?.Any(x => x.CalcValues?.Any(y =>
                        y.Type == CalculationTypeEnum.CustomAttribute) == true) == true;
                if (!hasCustomAttribute)
                {
                    obj.Add("USE_EXTRACT_COLUMN_AS_ORIGINAL", true);
                    obj.Add("USE_CALCULATED_COLUMN_AS_ORIGINAL", true);
                }
                else
                {
                    obj.Add("USE_EXTRACT_COLUMN_AS_ORIGINAL", false);
                    obj.Add("USE_CALCULATED_COLUMN_AS_ORIGINAL", false);
                }
            }
            else
            {
                obj.Add("USE_EXTRACT_COLUMN_AS_ORIGINAL", false);
                obj.Add("USE_CALCULATED_COLUMN_AS_ORIGINAL", false);
            }

            // A null context or an empty provider becomes an empty string, so the key is always
            // present.
            obj.Add("PROVIDER_NAME", string.IsNullOrEmpty(_modelContext?.Provider) ? string.Empty : _modelContext?.Provider);
            return obj;
        }

        /// <summary>
        /// Wraps one visited expression in a Table of the given type. The order-by wrapper is
        /// always created, even when its expression is null. StartAtOptional is always null because
        /// PackageDaxStartAtOptional ignores its argument.
        /// </summary>
        private ITable Package(TableType tableType, string modelId, DaxExpressionItem tableExpression,
            DaxExpressionItem orderByOptional = null, DaxExpressionItem startAtOptional = null)
        {
            var table = new Table(tableType)
            {
                ModelID = modelId,
                QueryStatement =
                {
                    TableExpression = PackageTableExpression(tableExpression),
                    OrderByOptional = PackageOrderByOptional(orderByOptional),
                    StartAtOptional = PackageDaxStartAtOptional(startAtOptional)
                }
            };

            return table;
        }


        private DaxExpressionItem PackageTableExpression(DaxExpressionItem item)
        {
            return item;
        }

        private DaxOrderByOptional PackageOrderByOptional(DaxExpressionItem item)
        {
            return new DaxOrderByOptional
            {
                OrderByExpression = item
            };
        }

        private DaxStartAtOptional PackageDaxStartAtOptional(DaxExpressionItem item)
        {
            return null;
        }

        /// <summary>
        /// 校验前端传入的字段是否真实存在
        /// </summary>
        private void ValidateIntegrity(AggregationModel model, IReadOnlyDictionary<string, object> extensionInfo)
        {
            if (extensionInfo == null)
            {
                return;
            }

            // Validation is opt-in: it runs only when the ValidateIntegrity entry's string form
            // parses as true. So "true" or "True" turn it on, while "1" or "yes" leave it off.
            if (extensionInfo.TryGetValue("ValidateIntegrity", out var obj) && bool.TryParse(obj.ToString(), out var x) && x)
            {
                // Custom attribute columns are left out of the check. Each remaining column must
                // resolve to an entity by table name and then to an attribute by column id.
                var neededColumns = _preprocessorHelper.GetNeededColumns(model, extensionInfo, i => !i.IsCustomAttribute);
                foreach (var column in neededColumns)
                {
                    var entity = _modelContext.GetEntity(column.TableName);
                    if (entity == null)
                    {
                        throw Exceptions.EntityNotFound(column.TableName);
                    }

                    var attribute = entity.GetAttribute(column.ColumnId);
                    if (attribute == null)
                    {
                        throw Exceptions.AttributeNotFound(column.TableName, column.ColumnId);
                    }
                }
            }
        }

        /// <summary>
        /// Initialized to true and never reassigned, so the flags in ReBuildExtensionDict depend
        /// only on whether pivots use custom attributes.
        /// </summary>
        private readonly bool _useAsOriginalColumn = true;
    }
}
