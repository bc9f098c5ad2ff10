/*
 * Turns a single argument into a Boolean filter condition: the expression first goes through the
 * base class's WrapNullable, and if the result has type Bit, " = 1" is appended so that it reads
 * as a comparison.
 */
using System;
using GrapeCity.DataModel.SemanticModeling.Extensibility;
using GrapeCity.DataModel.SemanticModeling.RelationalModel;

namespace GrapeCity.DataModel.RelationalProvider.Querying.FunctionBuilders.Miscellaneous
{
    internal class FilterFunctionBuilder : FunctionBuilder
    {
        private const string _formatString = "{0}";
        const SqlDataType _returnType = SqlDataType.Boolean;

        internal FilterFunctionBuilder() : base( _returnType ) { }

        public override string FunctionName
        {
            get
            {
                return "Filter";
            }
        }

        protected override string OnFormatValue( SqlExpressionDescriptor[] arguments )
        {
            var sqlExpression = arguments[0];
            
            sqlExpression = WrapNullable( sqlExpression );

            // For example, a Bit expression x becomes "x = 1", while other types are left as they
            // are; the "{0}" format then returns the text unchanged.
            if ( sqlExpression.ExpressionReturnType == SqlDataType.Bit )
                sqlExpression.SqlExpression += " = 1";

            return string.Format(_formatString, sqlExpression.SqlExpression );
        }

        protected override string FormatString
        {
            get
            {
                return _formatString;
            }
        }
    }
}
