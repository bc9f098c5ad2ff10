/*
 * Expression node for a literal with a value-type tag. Reading Value collapses doubled single
 * quotes, so stored text it''s reads back as it's, while a null value stays null.
 */
using System;
using System.Collections.Generic;

namespace GrapeCity.Enterprise.Data.DataSource.Common.Expression
{
    public class LiteralValueExpression : IExpression
    {
        public ExpressionType Type => ExpressionType.LiteralValue;

        public LiteralValueType ValueType { get; set; }

        private string _value;
        public string Value { 
            get
            {
                // after parsing, ' is represented as ''
                return _value?.Replace("''", "'");
            }
            set => _value = value; 
        }

        public IList<IExpression> SubExpressions { get; set; }
    }
}
