/*
 * Kinds of SQL part, CTE or SELECT, and the contract for rendering a part as SQL text.
 */
namespace GrapeCity.Enterprise.Data.DatasetManager.CotSQLGenerator
{
    internal enum SQLPartType
    {
        CTE,
        SELECT
    }

    internal interface ISQLPart
    {
        string ToSQL();
    }
}
