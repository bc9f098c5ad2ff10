/*
 * One branch of a CASE expression: its WHEN expression and the THEN expression that goes with it.
 */
namespace GrapeCity.Enterprise.Data.DataSource.Common.Expression
{
    public class WhenThenPair
    {
        public IExpression WhenExpression { get; set; }

        public IExpression ThenExpression { get; set; }
    }
}
