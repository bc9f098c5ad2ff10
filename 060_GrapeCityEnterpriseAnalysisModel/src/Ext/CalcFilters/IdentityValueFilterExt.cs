/*
 * Filters rows by an identity calculated value. The constructor copies the filter's value, type
 * and divide-by settings into an IdentityValue, runs IdentityValueExt's workflow, and keeps the
 * result as FinalCalculatedTable. BuildCalcFilterExp then applies the filter's condition to that
 * table's calculated column.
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
    /// 值过滤器的处理类
    /// </summary>
    internal class IdentityValueFilterExt : CalcFilterExtBase
    {
        public IdentityValueExt IdentityValueExt { get; set; }
        private IdentityValueFilter _identityFilter = null;

        /// <summary>
        /// 构造函数
        /// </summary>
        public IdentityValueFilterExt(IModelContext modelContext, PivotModel pivotModel, FilterTree globalFilter, IdentityValueFilter calcFilter, BuilderBase builder, ExtensionInfo extensionInfo, ILoggerFactory loggerFactory)
            : base(modelContext, pivotModel, globalFilter, builder, extensionInfo, loggerFactory)
        {
            _identityFilter = calcFilter;
            var identityValue = new IdentityValue()
            {
                Value = calcFilter.Value,
                Type = calcFilter.Type,
                DivideBy = calcFilter.DivideBy
            };
            IdentityValueExt = new IdentityValueExt(ModelContext, pivotModel, globalFilter, identityValue, builder, extensionInfo, LoggerFactory);
            // The workflow runs once, here, so the calculated table already exists before any
            // filter expression is built from it.
            FinalCalculatedTable = IdentityValueExt.BuildCalcValueWorkflow();
        }

        public override ExpressionItem BuildCalcFilterExp()
        {
            // The first calculated column of the result is the one the condition applies to. It is
            // referenced by its name, with no sub-column type.
            var calcColumn = FinalCalculatedTable.QueryColumns.OfType<CalculatedColumn>().FirstOrDefault();
            Column column = new Column() { ColumnId = calcColumn.Name, SubColumnType = SubColumnTypeEnum.None };
            var filter = new Filter()
            {
                FilterBy = _identityFilter.FilterBy,
                Columns = new Column[]
                {
                    column
                }
            };
            // Identity values are compared as plain values, never as percentages. The parameter
            // info carries the type of the underlying field or nested calculation.
            return CommonHelper.ParseFilter(filter, usePercentage: false, parameterInfo: GetParameterInfo(calcColumn, CalculationTypeEnum.Identity), calculatedColumn: calcColumn);
        }
    }
}
