/*
 * Builds SQL for two-operand Boolean functions whose name is chosen at construction, formatting
 * only "And" and "Or" through the shared FunctionFormatter. When either operand's type is
 * DataType.Null, OnFormatValue emits the literal NULL and OnCalculateReturnDataType reports
 * DataType.Null, so the text and the declared type agree. Otherwise the type falls back to the
 * base calculation, seeded with DataType.Boolean by the constructor.
 */
using System;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Data.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataProvider.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.SqlBuilder;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.Functions.Builders.Logical
{
    /// <summary>
    /// For functions which operates on two Boolean operands and resulting types always in a Boolean (such as AND and OR).
    /// </summary>
    /// <remarks>
    /// This is about the same as ComparisonFunctionBuilder except for the return types.
    /// </remarks>
    internal class BinaryLogicalFunctionBuilder : FunctionBuilder
    {
        private readonly string _functionName;
        private readonly FunctionFormatter _formatter;
        private const DataType _returnType = DataType.Boolean;

        public BinaryLogicalFunctionBuilder(string functionName, FunctionFormatter formatter) 
            : base(DataType.Boolean)
        {
            _functionName = functionName;
            _formatter = formatter;
        }

        public override string FunctionName
        {
            get { return _functionName; }
        }

        protected override string OnFormatValue(SqlExpressionDescriptor[] arguments)
        {
            // A NULL operand makes the whole expression NULL.
            var leftArg = arguments[0];
            var rightArg = arguments[1];

            // For example And(x, NULL) yields just "NULL" without calling the formatter, whatever
            // x is.
            if (leftArg.ExpressionReturnType == DataType.Null || rightArg.ExpressionReturnType == DataType.Null)
            {
                return "NULL";
            }

            switch (_functionName)
            {
                case "And":
                    return _formatter.FormatAnd(leftArg.SqlExpression, rightArg.SqlExpression);
                case "Or":
                    return _formatter.FormatOr(leftArg.SqlExpression, rightArg.SqlExpression);
                default:
                    // Any other name, including a differently cased "and", is accepted by the
                    // constructor and only throws here, when formatting.
                    throw new NotSupportedException(
                        string.Format("Function {0} is not supported.", _functionName));
            }
        }

        protected override DataType OnCalculateReturnDataType(SqlExpressionDescriptor[] arguments)
        {
            // Must mirror the NULL check in OnFormatValue so the declared type matches the emitted
            // NULL literal.
            if (arguments[0].ExpressionReturnType == DataType.Null || arguments[1].ExpressionReturnType == DataType.Null)
            {
                return DataType.Null;
            }

            return base.OnCalculateReturnDataType(arguments);
        }
    }
}
