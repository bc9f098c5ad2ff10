/*
 * Filters rows by rank. The constructor copies the filter's value, type, divide-by settings and
 * options into a RankValue, runs RankValueExt's workflow, and keeps the result as
 * FinalCalculatedTable. BuildCalcFilterExp applies the filter's condition to the table's first
 * calculated column. It parses that condition as a percentage comparison when the rank options ask
 * for percentages.
 */
using GrapeCity.Enterprise.AnalysisService.Facade;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Common;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataModel.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.JsonEngine.Builders;
using GrapeCity.Enterprise.Analysis.Modeling.Query.JsonEngine.Ext.CalcValues;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Model;
using Microsoft.Extensions.Logging;
using System.Linq;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.JsonEngine.Ext.CalcFilters
{
    /// <summary>
    /// 排名过滤器的处理类
    /// </summary>
    internal class RankValueFilterExt : CalcFilterExtBase
    {
        public RankValueExt RankValueExt { get; set; }
        private RankValueFilter _rankFilter = null;

        /// <summary>
        /// 构造函数
        /// </summary>
        public RankValueFilterExt(IModelContext modelContext, PivotModel pivotModel, FilterTree globalFilter, RankValueFilter calcFilter, BuilderBase builder, ExtensionInfo extensionInfo, ILoggerFactory loggerFactory)
            : base(modelContext, pivotModel, globalFilter, builder, extensionInfo, loggerFactory)
        {
            _rankFilter = calcFilter;
            var rank = new RankValue()
            {
                Value = calcFilter.Value,
                Type = calcFilter.Type,
                DivideBy = calcFilter.DivideBy,
                Options = _rankFilter.Options,
            };
            RankValueExt = new RankValueExt(ModelContext, pivotModel, globalFilter, rank, builder, extensionInfo, LoggerFactory);
            FinalCalculatedTable = RankValueExt.BuildCalcValueWorkflow();
        }
        public override ExpressionItem BuildCalcFilterExp()
        {
            var calcColumn = FinalCalculatedTable.QueryColumns.OfType<CalculatedColumn>().FirstOrDefault();
            Column column = new Column() { ColumnId = calcColumn.Name, SubColumnType = SubColumnTypeEnum.None };
            var filter = new Filter()
            {
                FilterBy = _rankFilter.FilterBy,
                Columns = new Column[]
                {
                    column
                }
            };

            // With percentages, the compared value is the 0-to-1 fraction produced by
            // RankValueExt, so PercentageRank parameter info (Single/double) is passed. A plain
            // rank is parsed without parameter info.
            return _rankFilter.Options.UsePercentage ?
                CommonHelper.ParseFilter(filter, usePercentage: _rankFilter.Options.UsePercentage, parameterInfo: GetParameterInfo(calcColumn, CalculationTypeEnum.PercentageRank), calculatedColumn: calcColumn) :
                CommonHelper.ParseFilter(filter, usePercentage: _rankFilter.Options.UsePercentage, calculatedColumn: calcColumn);
        }
    }
}
