/*
 * Expression node for a named function call whose child expressions are held in a settable
 * SubExpressions list.
 */
using System;
using System.Collections.Generic;

namespace GrapeCity.Enterprise.Data.DataSource.Common.Expression
{
    public class FunctionExpression : IExpression
    {
        public ExpressionType Type => ExpressionType.Function;

        public string FunctionName { get; set; }

        public IList<IExpression> SubExpressions { get; set; }
    }
}
