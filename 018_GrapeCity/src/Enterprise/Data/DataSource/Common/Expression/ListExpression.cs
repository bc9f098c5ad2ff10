/*
 * Expression node tagged List whose items are held in a settable SubExpressions list.
 */
using System;
using System.Collections.Generic;

namespace GrapeCity.Enterprise.Data.DataSource.Common.Expression
{
    public class ListExpression : IExpression
    {
        public ExpressionType Type => ExpressionType.List;

        public IList<IExpression> SubExpressions { get; set; }
    }
}
