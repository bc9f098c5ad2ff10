/*
 * Expression node that refers to a parameter by name; it has no children, so SubExpressions reads
 * null and any assignment throws NotSupportedException.
 */
using System;
using System.Collections.Generic;

namespace GrapeCity.Enterprise.Data.DataSource.Common.Expression
{
    public class ParamExpression : IExpression
    {
        public ExpressionType Type => ExpressionType.Param;

        public string ParamName { get; set; }

        public IList<IExpression> SubExpressions
        {
            get => null;

            set => throw new NotSupportedException();
        }
    }
}
