/*
 * Forwards table-name assignment and column processing from a Value to the column it holds, so
 * callers can act on the value directly.
 */
using GrapeCity.Enterprise.AnalysisService.Facade;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.JsonToDaxEngine
{
    internal static class ValueExtension
    {
        public static void SetTableName(this Value value, string tableName)
        {
            value.Column.SetTableName(tableName);
        }

        public static void ProcessColumn(this Value value)
        {
            var column = value.Column;

            column.ProcessColumn();
        }
    }
}
