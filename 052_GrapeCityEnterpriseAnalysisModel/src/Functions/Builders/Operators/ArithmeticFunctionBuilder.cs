/*
 * Builds SQL for the binary arithmetic functions Add, Subtract and Multiply, choosing the
 * FunctionFormatter method by the name given at construction. The constructor passes no result
 * type to the base; instead the return type is derived from both operands through
 * GetHigherPrecedenceType.
 */
using System;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Data.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataProvider.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.SqlBuilder;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.Functions.Builders.Operators
{
    /// <summary>
    /// Arithmetic
    /// </summary>
    internal class ArithmeticFunctionBuilder : FunctionBuilder
    {
        /// <summary>
        /// Selects the operator in OnFormatValue and is also reported as FunctionName, so it must
        /// match one of the case labels exactly.
        /// </summary>
        private readonly string _functionName;
        private readonly FunctionFormatter _formatter;

        // Defining internal constructor so that we can control what instances get created in the context of a FunctionCollection (which is not supposed
        // to be)
        internal ArithmeticFunctionBuilder(string functionName, FunctionFormatter formatter)
        {
            _functionName = functionName;
            _formatter = formatter;
        }

        public override string FunctionName
        {
            get
            {
                return _functionName;
            }
        }

        protected override string OnFormatValue(
            SqlExpressionDescriptor[] arguments)
        {
            switch (_functionName)
            {
                case "Add":
                    return _formatter.FormatAdd(
                        arguments[0].SqlExpression,
                        arguments[1].SqlExpression);
                case "Subtract":
                    return _formatter.FormatSubtract(
                        arguments[0].SqlExpression,
                        arguments[1].SqlExpression);
                case "Multiply":
                    return _formatter.FormatMultiply(
                        arguments[0].SqlExpression,
                        arguments[1].SqlExpression);
                default:
                    // Names other than the three listed, such as Divide, are rejected here at
                    // formatting time rather than in the constructor.
                    throw new NotSupportedException(
                        string.Format(
                            "Function {0} is not supported.",
                            _functionName));
            }
        }

        protected override DataType OnCalculateReturnDataType(
            SqlExpressionDescriptor[] arguments)
        {
            // The result type is whichever operand type GetHigherPrecedenceType ranks higher, so
            // mixed operands widen according to that ranking.
            return GetHigherPrecedenceType(
                arguments[0].ExpressionReturnType,
                arguments[1].ExpressionReturnType);
        }
    }
}
