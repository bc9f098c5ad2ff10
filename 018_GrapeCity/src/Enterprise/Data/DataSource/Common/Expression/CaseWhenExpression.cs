/*
 * Expression node for a CASE form that keeps its case operand, its when/then pairs and its else
 * expression in dedicated properties; SubExpressions reads null and throws NotSupportedException
 * on set.
 */
using System;
using System.Collections.Generic;

namespace GrapeCity.Enterprise.Data.DataSource.Common.Expression
{
    public class CaseWhenExpression : IExpression
    {
        public ExpressionType Type => ExpressionType.CaseWhen;

        public IExpression CaseExpression { get; set; }

        public IList<WhenThenPair> WhenThenPairs { get; set; }

        public IExpression ElseExpresson { get; set; }

        public IList<IExpression> SubExpressions
        {
            get => null;

            set => throw new NotSupportedException();
        }
    }
}
