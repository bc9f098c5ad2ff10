/*
 * Holds an expression and its sort direction, both fixed at construction; neither is checked for
 * null.
 */
using GrapeCity.DataModel.SemanticModeling.Definition;

namespace GrapeCity.DataModel.SemanticProvider.Querying
{
    public class SortExpression
    {
        private readonly Expression _expression;
        private readonly SortDirection _direction;

        public SortExpression(Expression expression, SortDirection direction)
        {
            _expression = expression;
            _direction = direction;
        }

        public Expression Expression
        {
            get { return _expression; }
        }

        public SortDirection Direction
        {
            get { return _direction; }
        }
    }
}
