/*
 * Applies column operations to the column inside an OrderByValue; both methods leave any other
 * IOrderBy kind unchanged.
 */
using GrapeCity.Enterprise.AnalysisService.Facade;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.JsonToDaxEngine
{
    public static class OrderbyExtension
    {
        public static void SetTableName(this IOrderBy orderby, string tableName)
        {
            if (orderby is OrderByValue obv)
            {
                // The table name goes onto the column reached through the value, not onto the
                // order-by itself.
                obv.Value.Column.SetTableName(tableName);
            }
        }

        public static void ProcessColumn(this IOrderBy orderby)
        {
            if (orderby is OrderByValue obv)
            {
                var column = obv.Value.Column;

                column.ProcessColumn();
            }
        }
    }
}
