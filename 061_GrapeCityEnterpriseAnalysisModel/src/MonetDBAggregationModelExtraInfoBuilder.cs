/*
 * Builder variant that puts the columns, order-bys, values, calc values and calc filters it
 * rebuilds onto a single table, the first entity of the model context, before the base sanitizing
 * runs. Columns are also tagged with extra actions and, when requested, with an implicit sort
 * column. Filter trees bypass these overrides and keep their table names.
 */
using System.Linq;
using GrapeCity.Enterprise.AnalysisService.Facade;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataModel.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Abstractions;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.JsonToDaxEngine
{
    public class MonetDBAggregationModelExtraInfoBuilder : BaseAggregationModelExtraInfoBuilder
    {
        protected readonly IDataAnalysisModel _modelContext;
        protected readonly string _tableName;
        public MonetDBAggregationModelExtraInfoBuilder(IDataAnalysisModel modelContext) : base() 
        {
            _modelContext = modelContext;
            // This is null when the model has no entities; modelContext itself must be non-null.
            _tableName = modelContext.Model.Entities.FirstOrDefault()?.Name;
        }

        protected override Column RebuildColumn(Column column)
        {
            // The table name is set before base sanitizing, so it is cleaned too, e.g. entity
            // "dbo.Sales" becomes "dbo_Sales".
            column.SetTableName(_tableName);
            column = base.RebuildColumn(column);
            column.AddAction("USE_AS_ORIGINAL_COLUMN", default,true);
            // Only runs when AddOtherInfo stored HasSortColumns as the bool true before the
            // rebuild.
            if (_innerDict.TryGetValue("HasSortColumns", out var obj) && obj is bool b && b)
            {
                var entity = _modelContext.Model.Entities.FirstOrDefault();
                // The lookup uses the already sanitized ColumnId; a Text attribute "Region" yields
                // the implicit column "Region_sort".
                var attribute = entity?.Attributes.FirstOrDefault(x => x.Name.IEquals(column.ColumnId));
                if (attribute?.DataType == GrapeCity.Enterprise.Analysis.Modeling.Abstractions.AttributeLogicalDataType.Text)
                {
                    column.AddAttribute("IMPLICIT_COLUMN", "CN_SORT_COLUMN", _tableName, $"{column.ColumnId}_sort", default, default);
                    column.AddAction("USE_CN_SORT_COLUMN",default, true);
                }
            }
            return column;
        }
        protected override IOrderBy RebuildOrderBy(IOrderBy orderby)
        {
            orderby.SetTableName(_tableName);
            orderby = base.RebuildOrderBy(orderby);
            return orderby;
        }
        protected override ICalcValue RebuildCalcValue(ICalcValue calcValue)
        {
            calcValue.SetTableName(_tableName);
            calcValue = base.RebuildCalcValue(calcValue);
            return calcValue;
        }

        protected override ICalcFilter RebuildCalcFilter(ICalcFilter calcFilter)
        {
            calcFilter.SetTableName(_tableName);
            calcFilter = base.RebuildCalcFilter(calcFilter);
            return calcFilter;
        }
        public override Value RebuildValue(Value value)
        {
            value.SetTableName(_tableName);
            value = base.RebuildValue(value);
            return value;
        }
    }
}
