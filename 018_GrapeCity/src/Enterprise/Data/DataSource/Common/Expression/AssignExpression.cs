/*
 * Expression node pairing a target column with a value expression; it keeps no child list, so
 * SubExpressions reads null and any assignment throws NotSupportedException.
 */
using System;
using System.Collections.Generic;

namespace GrapeCity.Enterprise.Data.DataSource.Common.Expression
{
    public class AssignExpression: IExpression
    {
        public ExpressionType Type => ExpressionType.Assign;

        public ColumnExpression Column { get; set; }

        public IExpression Value { get; set; }

        public IList<IExpression> SubExpressions
        {
            get => null;

            set => throw new NotSupportedException();
        }
    }
}
