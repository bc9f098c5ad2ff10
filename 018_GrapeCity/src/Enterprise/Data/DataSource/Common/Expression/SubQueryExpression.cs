/*
 * Expression node wrapping a nested SELECT in Statement; it keeps no child expression list, so
 * SubExpressions reads null and setting it throws NotSupportedException.
 */
using System;
using System.Collections.Generic;
using GrapeCity.Enterprise.Data.DataSource.Common.Statement;

namespace GrapeCity.Enterprise.Data.DataSource.Common.Expression
{
    public class SubQueryExpression : IExpression
    {
        public ExpressionType Type => ExpressionType.SubQuery;

        public IList<IExpression> SubExpressions
        {
            get => null;
            set => throw new NotSupportedException();
        }

        public SelectStatement Statement { get; set; }
    }
}
