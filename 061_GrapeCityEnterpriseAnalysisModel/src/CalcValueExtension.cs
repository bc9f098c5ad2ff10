/*
 * Extension helpers that set a table name on, or sanitize the names of, the columns a calculated
 * value refers to: the value's own column and any type-specific extra columns found by GetColumns.
 */
using GrapeCity.Enterprise.AnalysisService.Facade;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataModel.Abstractions;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.JsonToDaxEngine
{
    internal static class CalcValueExtension
    {
        public static void SetTableName(this ICalcValue calcValue,string tableName)
        {
            calcValue.Value.Column.SetTableName(tableName);
            var columns = GetColumns(calcValue);
            // A null result from GetColumns (missing DivideBy) makes i < columns?.Length false, so
            // the loop is skipped.
            for(var i = 0; i < columns?.Length;i++)
            {
                columns[i].SetTableName(tableName);
            }
        }

        public static void ProcessColumn(this ICalcValue calcValue)
        {
            // Value.Column must be non-null; it is dereferenced without a check.
            calcValue.Value.Column.ProcessColumn();
            var columns = GetColumns(calcValue);
            for (var i = 0; i < columns?.Length; i++)
            {
                columns[i].ProcessColumn();
            }
        }

        private static Column[] GetColumns(ICalcValue calcValue)
        {
            switch (calcValue)
            {
                case AccumulationValue aValue: return aValue.DivideBy?.Columns;
                case IdentityValue iValue: return iValue.DivideBy?.Columns;
                case AggregationValue agValue: return agValue.DivideBy?.Columns;
                case RankValue rValue: return rValue.DivideBy?.Columns;
                case PercentValue pValue: return pValue.DivideBy?.Columns;
                // Date offset values contribute their Subdate column only when Options and Subdate
                // are both set.
                case DateOffsetValue doValue:return doValue.Options?.Subdate != null ? new Column[] { doValue.Options.Subdate } : new Column[0];
                default:return new Column[0];
            }
        }
    }
}
