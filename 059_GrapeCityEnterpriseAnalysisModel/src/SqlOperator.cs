/*
 * Names the SQL join and union operators as text constants, so callers share one spelling for
 * each.
 */
namespace GrapeCity.Enterprise.Analysis.Modeling.Query.ExecutionEngine
{
    static class SqlOperator
    {
        internal const string InnerJoin = "Inner join";
        internal const string LeftJoin = "Left join";
        internal const string CrossJoin = "Cross join";
        internal const string Union = "UNION";
        internal const string UnionAll = "UNION ALL";
    }
}
