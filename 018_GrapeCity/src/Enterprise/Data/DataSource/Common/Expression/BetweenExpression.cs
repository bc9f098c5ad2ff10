/*
 * Expression node tagged Between whose operands are kept only in a settable SubExpressions list
 * backed by a private field.
 */
using System.Collections.Generic;

namespace GrapeCity.Enterprise.Data.DataSource.Common.Expression
{
    public class BetweenExpression : IExpression
    {
        private IList<IExpression> _subExpression;
        public ExpressionType Type => ExpressionType.Between;
        public IList<IExpression> SubExpressions { get => _subExpression; set => _subExpression = value; }
    }
}
