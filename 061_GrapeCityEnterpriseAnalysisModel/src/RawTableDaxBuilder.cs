/*
 * Builds the DAX element tree for a raw, row-level table query over a model's dimension columns.
 * Build wraps a SELECTCOLUMNS table, or whatever Helper.UseDistinctFunctionOrNot returns in its
 * place, in a TOPNSKIP call paged by Options.Capacity and Options.Index, and appends the dimension
 * sort order. BuildRawTableCount wraps the same table in ROW and COUNTX to count its rows. The
 * filtered source table comes from FilterTableBuilder, and each column's value expression comes
 * from an extra-info handler created once in the constructor. The table names passed to the
 * distinct check come from the dimensions plus any row-level security tables that link to the base
 * table.
 */
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataModel.Abstractions;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using System.Collections.Generic;
using System.Linq;
using AnalysisModelFilter = GrapeCity.Enterprise.AnalysisService.Facade.Filter;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.JsonToDaxEngine
{
    using AnalysisModel = GrapeCity.Enterprise.AnalysisService.Facade;
    internal class RawTableDaxBuilder : ITableDaxBuilder
    {
        private readonly AnalysisModel.RawModel _model;
        private readonly List<CustomAttributeExt> _customAttributes;
        private readonly AnalysisModel.FilterTree _globalFilter;
        private readonly IReadOnlyDictionary<string, object> _extensionInfo;
        private readonly string _providerName;
        private readonly IModelContext _modelContext;
        private readonly IExtraInfoHandler _extraInfoHandler;

        private readonly ILoggerFactory _loggerFactory;

        private readonly ILogger _logger;
        public RawTableDaxBuilder(AnalysisModel.RawModel model, List<CustomAttributeExt> customAttributes, AnalysisModel.FilterTree globalFilter, IReadOnlyDictionary<string, object> extensionInfo, string providerName, IModelContext modelContext, ILoggerFactory loggerFactory)
        {
            _model = model;
            _customAttributes = customAttributes;
            _globalFilter = globalFilter;
            _extensionInfo = extensionInfo;
            _providerName = providerName;
            _modelContext = modelContext;
            _loggerFactory = loggerFactory;
            // Without a logger factory the builder logs to NullLogger, so logging calls need no
            // null check.
            _logger = (ILogger)loggerFactory?.CreateLogger<RawTableDaxBuilder>() ?? NullLogger<RawTableDaxBuilder>.Instance;
            // Created once here and shared by GetExpressions and by the default-table fallback in
            // GetTableNames.
            _extraInfoHandler = ExtraHandlerFactory.CreateExtraHandler(extensionInfo, customAttributes, loggerFactory, modelContext, globalFilter);
        }

        public List<IDaxElement> Build()
        {
            var topNSkipTableElement = new DaxTableElement(JsonTableType.Expression, "TOPNSKIP");
            // TOPNSKIP receives its arguments by position: row count, rows to skip, source table,
            // then the sort pairs. The skip is Capacity × Index, so with Capacity 100, Index 0
            // skips 0 rows and Index 2 skips 200.
            var capacity = new DaxConstantElement(_model.Options.Capacity, topNSkipTableElement);
            var skip = new DaxConstantElement(_model.Options.Capacity * _model.Options.Index, topNSkipTableElement);
            var selectColumnOrDistinct = CreateSelectColumnsOrDistinct();
            Helper.AddRelationAndElements(topNSkipTableElement, capacity, skip, selectColumnOrDistinct);
            // Added after the first three arguments so the sort pairs end the call. When no
            // dimension has an OrderBy the sequence is empty.
            Helper.AddRelationAndElements(topNSkipTableElement, GetOrderBy());
            return new List<IDaxElement>() { topNSkipTableElement };
        }
        /// <summary>
        /// If the relation path between any Dimensions and GlobalFilter and Filters are inconsistent, it is considered as empty
        /// </summary>
        /// <returns></returns>
        private IDaxElement CreateSelectColumnsOrDistinct()
        {
            const string functionName = "SELECTCOLUMNS";
            var selectColumnsTableElement = new DaxTableElement(JsonTableType.Expression, functionName);
            var table = GetTable();
            var names = GetNames();
            var expressions = GetExpressions();
            // Names and expressions both come from _model.Dimensions in the same order, so each
            // dimension's column name and value expression line up when the two lists are mixed.
            var combine = Helper.MixTwoList(names, expressions);
            Helper.AddRelationAndElements(selectColumnsTableElement, table);
            Helper.AddRelationAndElements(selectColumnsTableElement, combine);
            var (tableName, tableNames) = GetTableNames();
            // The element returned here, not necessarily selectColumnsTableElement, is what Build
            // and BuildRawTableCount embed.
            return Helper.UseDistinctFunctionOrNot(_modelContext, _loggerFactory, selectColumnsTableElement, tableName, tableNames);
        }

        private (string tableName, HashSet<string> tableNames) GetTableNames()
        {
            // The first dimension's table is the base. An empty or null name falls back to the
            // handler's default table name.
            var baseTableName = _model.Dimensions.FirstOrDefault().Column.TableName;
            baseTableName = string.IsNullOrEmpty(baseTableName) ? _extraInfoHandler.GetDefaultTableName() : baseTableName;
            // Case-insensitive, so dimension tables spelled "Sales" and "sales" count once.
            var tableNames = new HashSet<string>(System.StringComparer.OrdinalIgnoreCase);
            var allDimensionTableNames = _model.Dimensions.Select(x => x.Column.TableName);
            if (allDimensionTableNames != null && allDimensionTableNames.Any())
            {
                foreach (var item in allDimensionTableNames)
                {
                    tableNames.Add(item);
                }
            }
            //Different from ValueDaxBuilderSummarize: This loop cannot be extracted into a method that can be shared

            //see: https://learn.microsoft.com/en-us/dax/calculate-function-dax#remarks
            //Description includes 'filter columns' and 'filter tables'
            //Deal with RLS situation
            if (_extensionInfo?.Any() == true && _extensionInfo.TryGetValue("SecurityFilterTableNames", out var securityFilterTableNames))
            {
                if (securityFilterTableNames is List<string> list && list?.Any() == true)
                {
                    foreach (var item in list)
                    {
                        // A security table joins the set only when Helper.ExistColumnFilter
                        // reports a path between it and the base table; other security tables are
                        // left out.
                        if (Helper.ExistColumnFilter(_modelContext, item, baseTableName))
                        {
                            _logger.LogDebug($"RawTableDaxBuilder.cs: both of tables have consisitent path. basetablename is " + baseTableName + ". targetTableName is " + item);
                            //Two tables have consisitent path, we can use item
                            tableNames.Add(item);
                        }
                    }
                }

            }
            // If the base name is still empty after the default fallback, the first entry of the
            // set is used. HashSet order is not defined, so with several tables the one picked is
            // not fixed.
            var tableName = string.IsNullOrEmpty(baseTableName) ? tableNames.FirstOrDefault() : baseTableName;
            return (tableName, tableNames);
        }

        public List<IDaxElement> BuildRawTableCount()
        {
            var rowTableElement = new DaxTableElement(JsonTableType.Expression, "ROW");
            // Uses the same filtered, possibly distinct table as Build but without TOPNSKIP, so
            // the count covers every row rather than one page.
            var tableElement = CreateSelectColumnsOrDistinct();
            // The quotes are part of the value, so the column name is emitted as a DAX string
            // literal.
            var countVarName = new DaxNameElement(JsonDaxNameType.Table_Column_Exact, "\"RawCount\"");
            // COUNTX over the table with the constant 1 counts its rows. Null is passed as the
            // remove-filters argument.
            var countVarExpression = Helper.GetValueExpression("COUNTX", tableElement, new DaxExpressionElement(JsonDaxExpressionType.Constant, 1), null);
            Helper.AddRelationAndElements(rowTableElement, countVarName, countVarExpression);
            return new List<IDaxElement>() { rowTableElement };
        }

        private IDaxElement GetTable()
        {
            var builderCalcFilters = new FilterTableBuilder(_model.Dimensions, _globalFilter, _model.Filters, _customAttributes, _extensionInfo, _modelContext, _loggerFactory, true);
            // Only the first element FilterTableBuilder produces is used, or null if it produces
            // none.
            return builderCalcFilters.Build().FirstOrDefault();
        }

        private IEnumerable<IDaxElement> GetNames()
        {
            return _model.Dimensions.Select(x => x.Column).Select(column => Helper.CreateFullColumnNameElement(column, null));
        }

        private IEnumerable<IDaxElement> GetExpressions()
        {
            return _model.Dimensions.Select(x => x.Column).Select(column => _extraInfoHandler.ColumnHandleExtraInfoExpressionElement(column));
        }

        private IEnumerable<IDaxElement> GetOrderBy()
        {
            return _model.Dimensions.Where(x => x.OrderBy != null)
                .SelectMany(dimension =>
                {
                    var column = dimension.Column;
                    // Every non-null OrderBy must be an OrderByAuto, otherwise this cast throws
                    // InvalidCastException. Any order other than Asc sorts DESC.
                    var asc = ((AnalysisModel.OrderByAuto)dimension.OrderBy).Order == AnalysisModel.OrderEnum.Asc;
                    // Each sorted dimension yields two consecutive elements: the bracketed full
                    // column name, then ASC or DESC.
                    var orderVar = new DaxExpressionElement(JsonDaxExpressionType.Column, "[" + Helper.CreateFullName(column) + "]");
                    var orderGrammar = new DaxExpressionElement(JsonDaxExpressionType.Constant, asc ? "ASC" : "DESC");
                    return new List<IDaxElement>() { orderVar, orderGrammar };
                });
        }
    }
}
