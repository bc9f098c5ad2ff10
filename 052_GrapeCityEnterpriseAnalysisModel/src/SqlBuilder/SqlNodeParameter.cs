/*
 * Pairs a name with a SqlExpression; neither value is checked.
 */
namespace GrapeCity.Enterprise.Analysis.Modeling.Query.SqlBuilder
{
    class SqlNodeParameter
    {
        public string Name { get; set; }
        public SqlExpression Expression { get; set; }
    }
}
