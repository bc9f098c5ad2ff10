/*
 * Builds DAX table expressions for a computational value. With no dimensions in the model the
 * result is a single ROW holding the value; otherwise it is a SUMMARIZE over a filtered table of
 * the value's table, grouped by dimension columns, with the value as a named column.
 * ValueDaxBuilderSummarize produces the value expression from the stored computational value, and
 * DimensionDaxBuilderSummarize produces the group-by columns. Both receive the same model,
 * attributes, filter, extension info and context given to the constructor. GetInnerExpression
 * separately returns a column reference whose name is assembled from the value's table, column id,
 * subtype and aggregation.
 */
using System.Collections.Generic;
using System.Linq;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DAX;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataModel.Abstractions;
using GrapeCity.Enterprise.AnalysisService.Facade;
using Microsoft.Extensions.Logging;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.JsonToDaxEngine
{
    internal class CalcValueBuilderBaseSummarize : CalcValueBuilderBase
    {
        /// <summary>
        /// Set once in the constructor; every builder method reads its column, table name or
        /// aggregation type from it.
        /// </summary>
        private ComputationalValue _valueOfCalcValue;

        public CalcValueBuilderBaseSummarize(PivotModel pivotModel, List<CustomAttributeExt> customAttributes, FilterTree globalFilter,
            IReadOnlyDictionary<string, object> extensionInfo, ComputationalValue valueOfCalcValue, ILoggerFactory loggerFactory, IModelContext modelContext)
            : base(pivotModel, customAttributes, globalFilter, extensionInfo, loggerFactory, modelContext)
        {
            _valueOfCalcValue = valueOfCalcValue;
        }

        public override IDaxElement GetTable(Column[] divideByGroupColumns, IDaxElement filterExpression = null, IEnumerable<IDaxElement> calcFilters = null, string aggrTypeStr = null)
        {
            // A null and an empty Dimensions both lead to the ROW form, in which
            // divideByGroupColumns is not used.
            if (Model.Dimensions?.Any() != true)
            {
                return GetTableRow(filterExpression, calcFilters, aggrTypeStr);
            }
            return GetTableSummarize(divideByGroupColumns, filterExpression, calcFilters, aggrTypeStr);
        }

        private IDaxElement GetTableRow(IDaxElement filterExpression, IEnumerable<IDaxElement> calcFilters, string aggrTypeStr)
        {
            var result = new DaxTableElement(JsonTableType.Expression, "ROW");
            var valueName = GetTable_GetInnerValueName(aggrTypeStr);
            var valueRange = GetTable_GetInnerValueExpression(filterExpression, calcFilters, aggrTypeStr);
            Helper.AddRelationAndElements(result, valueName, valueRange);
            return result;
        }

        private IDaxElement GetTableSummarize(Column[] divideByGroupColumns, IDaxElement filterExpression, IEnumerable<IDaxElement> calcFilters, string aggrTypeStr)
        {
            var result = new DaxTableElement(JsonTableType.Expression, "SUMMARIZE");
            var innerTable = GetTable_GetInnerTable(divideByGroupColumns, filterExpression, calcFilters);
            var groupByColumns = GetTable_GetInnerGroupByColumns(divideByGroupColumns);
            var valueName = GetTable_GetInnerValueName(aggrTypeStr);
            // Only the grouped form passes the remove-filters argument, since the ROW form has no
            // groups to compute per-group values for.
            var valueRange = GetTable_GetInnerValueExpression(filterExpression, calcFilters, aggrTypeStr, GetTable_GetInnerRemoveFilters(divideByGroupColumns));
            // Elements are added as table, then group-by columns, then the name and expression
            // pair, which is the argument order DAX SUMMARIZE expects.
            Helper.AddRelationAndElements(result, innerTable);
            Helper.AddRelationAndElements(result, groupByColumns);
            Helper.AddRelationAndElements(result, valueName, valueRange);
            return result;
        }

        private IDaxElement GetTable_GetInnerTable(Column[] divideByGroupColumns, IDaxElement filterExpression, IEnumerable<IDaxElement> calcFilters)
        {
            // The inner table selects from the value's own table together with the divide-by
            // columns, and the filter expression and calc filters are applied to it.
            return Helper.CreateCalculateTable(
                         ExtraInfoHandler.CreateAddColumnsOrSelectAttributes(null, null, _valueOfCalcValue.Column.TableName, divideByGroupColumns),
                         filterExpression, calcFilters);
        }

        private IEnumerable<IDaxElement> GetTable_GetInnerGroupByColumns(Column[] divideByGroupColumns)
        {
            return new DimensionDaxBuilderSummarize(Model, CustomAttributes, GlobalFilter, ExtensionInfo, LoggerFactory, ModelContext).GetAllGroupByColumns(divideByGroupColumns);
        }

        /// <summary>
        /// A table grouped by the divide-by columns holds each group's value: the filters of the
        /// other dimensions are removed from it, as an identity value divided by a group does.
        /// </summary>
        private IDaxElement GetTable_GetInnerRemoveFilters(Column[] divideByGroupColumns)
        {
            // If divideByGroupColumns is null or empty, no other columns are collected and null is
            // returned, so no REMOVEFILTERS is added. For example, dimensions A, B, C with
            // divide-by B give REMOVEFILTERS(A, C).
            var otherColumns = divideByGroupColumns?.Any() == true ? Model.Dimensions.Select(x => x.Column).Where(x => !divideByGroupColumns.Any(y => Helper.ColumnExactEqual(x, y))).ToArray() : new Column[0];
            if (!otherColumns.Any())
            {
                return null;
            }
            var removeFiltersFun = new DaxExpressionElement(JsonDaxExpressionType.Function, "REMOVEFILTERS", null);
            Helper.AddRelationAndElements(removeFiltersFun, otherColumns.Select(column => new DaxExpressionElement(JsonDaxExpressionType.Column, ExtraInfoHandler.ColumnHandleExtraInfoText(column), null)).ToArray());
            return removeFiltersFun;
        }

        private IDaxElement GetTable_GetInnerValueName(string aggrTypeStr)
        {
            // The name is wrapped in double quotes, the form DAX uses for a new column name in ROW
            // and SUMMARIZE.
            var valueNameInner = new DaxExpressionItem(Helper.QuoteName(GetValueName(_valueOfCalcValue, aggrTypeStr), "\""), DaxExpressionType.Identity);
            return new DaxNameElement(JsonDaxNameType.Table_Column_Exact, valueNameInner);
        }
        public IDaxElement GetTable_GetInnerValueExpression(IDaxElement filterExpression, IEnumerable<IDaxElement> calcFilters, string aggrTypeStr = null, IDaxElement removeFilters = null)
        {
            var valueInner = new ValueDaxBuilderSummarize(Helper.ConvertComputationalValueToValue(_valueOfCalcValue), Model, CustomAttributes, GlobalFilter, ExtensionInfo, LoggerFactory, ModelContext);
            return valueInner.GetExpression(filterExpression, calcFilters, null, aggrTypeStr, removeFilters);
        }

        public override IDaxElement GetInnerExpression(string aggrTypeStr = null)
        {
            // Example: with aggrTypeStr "Sum" the suffix is "___Sum". With a null or empty
            // argument, the suffix comes from the value's own aggregation type instead.
            aggrTypeStr = string.IsNullOrEmpty(aggrTypeStr) ?
                "___" + Helper.GetAggregationStringX(_valueOfCalcValue.AggregationType) :
                "___" + aggrTypeStr;
            var tableName = _valueOfCalcValue.Column.TableName;
            var columnId = _valueOfCalcValue.Column.ColumnId;
            // For table Sales and column id Amount, this gives "Sales___Amount", then the subtype
            // text, then the aggregation suffix. The result is bracketed below as a column
            // reference.
            var tableColumnName = tableName + "___" + columnId
                + Helper.GetSubType(_valueOfCalcValue.Column.SubColumnType)
                + aggrTypeStr;
            var result = new DaxExpressionItem("[" + tableColumnName + "]", DaxExpressionType.COLUMN);
            return new DaxExpressionElement(JsonDaxExpressionType.Table_Column, result);
        }
    }
}
