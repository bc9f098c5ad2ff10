/*
 * Expression node for an operator that keeps the operator text, an operation-type tag and its
 * operands in a SubExpressions list backed by a private field.
 */
using System;
using System.Collections.Generic;

namespace GrapeCity.Enterprise.Data.DataSource.Common.Expression
{
    public class OperationExpression : IExpression
    {
        public ExpressionType Type => ExpressionType.Operation;

        public string Operator { get; set; }

        public OperationType OperationType { get; set; }

        private IList<IExpression> _subExpressions;
        public IList<IExpression> SubExpressions { get => _subExpressions; set => _subExpressions = value; }
    }
}
