/*
 * Builds SQL for division by passing both operands' SQL to FunctionFormatter.FormatDivide. The
 * result type is not fixed in the constructor: it is Decimal when the higher-precedence operand
 * type is Decimal and Real otherwise, so even two Int32 operands are typed as Real.
 */
using System;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Data.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataProvider.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.SqlBuilder;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.Functions.Builders.Operators
{
    /// <summary>
    /// Division
    /// </summary>
    internal class DivideFunctionBuilder : FunctionBuilder
    {
        private readonly FunctionFormatter _formatter;

        // Defining internal constructor so that we can control what instances get created in the context of a FunctionCollection (which is not supposed
        // to be)
        internal DivideFunctionBuilder(FunctionFormatter formatter)
        {
            _formatter = formatter;
        }

        public override string FunctionName
        {
            get
            {
                return "Divide";
            }
        }

        protected override string OnFormatValue(
            SqlExpressionDescriptor[] arguments)
        {
            return _formatter.FormatDivide(
                arguments[0].SqlExpression,
                arguments[1].SqlExpression);
        }

        protected override DataType OnCalculateReturnDataType(
            SqlExpressionDescriptor[] arguments)
        {
            var higherType = GetHigherPrecedenceType(
                arguments[0].ExpressionReturnType,
                arguments[1].ExpressionReturnType);
            // Decimal / Decimal gives Decimal and Int32 / Int32 gives Real; any pairing whose
            // higher-precedence type is not Decimal ends up Real.
            if (higherType == DataType.Decimal)
            {
                return DataType.Decimal;
            }

            return DataType.Real;
        }
    }
}
