/*
 * Extension helpers that apply a table name, or name sanitizing, to the columns a calculated
 * filter refers to: its value's column plus, for rank and identity value filters, the DivideBy
 * columns.
 */
using GrapeCity.Enterprise.AnalysisService.Facade;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataModel.Abstractions;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.JsonToDaxEngine
{
    internal static class CalcFilterExtension
    {
        public static void SetTableName(this ICalcFilter calcFilter,string tableName)
        {
            calcFilter.Value.Column.SetTableName(tableName);
            var columns = GetColumns(calcFilter);
            // GetColumns returns null when DivideBy is missing; i < null is false, so the loop
            // then does nothing.
            for (var i = 0; i < columns?.Length; i++)
            {
                columns[i].SetTableName(tableName);
            }
        }
        public static void ProcessColumn(this ICalcFilter calcFilter)
        {
            calcFilter.Value.Column.ProcessColumn();
            var columns = GetColumns(calcFilter);
            for (var i = 0; i < columns?.Length; i++)
            {
                columns[i].ProcessColumn();
            }
        }
        private static Column[] GetColumns(ICalcFilter calcFilter)
        {
            switch (calcFilter)
            {
                case RankValueFilter rankValueFilter: return rankValueFilter.DivideBy?.Columns;
                case IdentityValueFilter iValue: return iValue.DivideBy?.Columns;
                // Other filter types contribute no extra columns.
                default: return new Column[0];
            }
        }
    }
}
