/*
 * Turns a JSON aggregation model into a list of QueryTableResult entries: a query and a count
 * query for each raw table, plus pivot queries whose ModelId is not already taken. It also parses
 * a global filter tree into an expression and its parameters. Build creates a new RawTableBuilder
 * or PivotTableBuilder for each table, sharing the model context, the logger factory and the
 * model's filters. MaxDataPoint is handed to every PivotTableBuilder, so set it before calling
 * Build.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Extensions.Logging;
using GrapeCity.Enterprise.AnalysisService.Facade;
using GrapeCity.Enterprise.Analysis.Modeling.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Common;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataModel.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.JsonEngine.Helper;
using GrapeCity.Enterprise.Analysis.Modeling.Query.JsonEngine.Builders;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.JsonEngine
{
    public class JsonQueryModelBuilder
    {
        private readonly ILoggerFactory _loggerFactory;
        private readonly IModelContext _modelContext;

        public IContextValueProvider ContextValueProvider { get; set; }
        public int MaxDataPoint { get; set; }

        public JsonQueryModelBuilder(IModelContext modelContext, ILoggerFactory loggerFactory = null)
        {
            this._loggerFactory = loggerFactory;
            this._modelContext = modelContext;
        }

        public List<QueryTableResult> Build(string jsonString, ExtensionInfo extentionInfo)
        {
            var objJson = AggregationModel.FromJson(jsonString);

            return Build(objJson, extentionInfo);
        }

        public List<QueryTableResult> Build(AggregationModel aggregationModel, ExtensionInfo extentionInfo)
        {
            var ret = new List<QueryTableResult>();

            // The count queries are added after all main queries, so two raw tables A and B give
            // ret in the order: query A, query B, count A, count B.
            ret.AddRange(aggregationModel.Tables.
                Select(rawTable => new RawTableBuilder(_loggerFactory, _modelContext)
                    .BuildRawTable(rawTable, aggregationModel.Filters, extentionInfo, true)));

            ret.AddRange(aggregationModel.Tables.
                Select(rawTable => new RawTableBuilder(_loggerFactory, _modelContext)
                    .BuildRawTableCount(rawTable, aggregationModel.Filters, extentionInfo)));

            // This is a deferred LINQ query over ret, so each Contains call re-reads ret as it
            // stands at that moment. A pivot is dropped when its ModelId matches any raw result or
            // any pivot added before it.
            var ignoreList = ret.Select(x => x.ModelId);

            var pivotTables = aggregationModel.Pivots
                .Select(pivotTable => new PivotTableBuilder(_modelContext, _loggerFactory, pivotTable, aggregationModel.Filters, extentionInfo, MaxDataPoint).BuildPivotTable());
            ret.AddRange(pivotTables.Where(x => !ignoreList.Contains(x.ModelId)));

            return ret;
        }

        /// <summary>
        /// Parameters built here use the GP prefix and have GlobalFilterUsed set. The out
        /// collection from ParseWhereEntrance is returned alongside the expression.
        /// </summary>
        public (ExpressionItem, IParameterCollection) ParseGolbalFilter(FilterTree tree)
        {
            var cp = new CommonParameters()
            {
                LoggerFactory = _loggerFactory,
                ModelContext = _modelContext,
                Prefix = Constants.GlobalParameterPrefix,
                GlobalFilterUsed = true
            };

            var helper = new CommonHelper(cp);

            var ret = helper.ParseWhereEntrance(tree, out var globalParameters, null);

            return (ret, globalParameters);
        }

    }


    public class QueryTableResult
    {
        public string ModelId { get; set; }
        public Model.QueryTable Table { get; set; }

        public System.Func<System.Data.IDataReader, System.Data.IDataReader> Handler;
    }
}
