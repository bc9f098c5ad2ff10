/*
 * Builds SQL for unary negation through FunctionFormatter.FormatNegate; the constructor sets no
 * result type, and OnCalculateReturnDataType instead returns the operand's own type, so negating a
 * Decimal stays Decimal.
 */
using GrapeCity.Enterprise.Analysis.Modeling.Query.Data.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataProvider.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.SqlBuilder;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.Functions.Builders.Operators
{
    /// <summary>
    /// Negate
    /// </summary>
    internal class NegateFunctionBuilder : FunctionBuilder
    {
        private readonly FunctionFormatter _formatter;

        public NegateFunctionBuilder(FunctionFormatter formatter)
        {
            _formatter = formatter;
        }

        public override string FunctionName
        {
            get { return "Negate"; }
        }

        protected override string OnFormatValue( SqlExpressionDescriptor[] arguments)
        {
            return _formatter.FormatNegate(arguments[0].SqlExpression);
        }


        protected  override DataType OnCalculateReturnDataType( SqlExpressionDescriptor[] arguments) 
        {
            // Only the first argument is read; its type passes through unchanged, with no
            // widening.
            return arguments[0].ExpressionReturnType;
        }
    }
}
