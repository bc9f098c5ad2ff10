/*
 * Renders single-argument math functions as SQL text with a Decimal result type. The name stored
 * at construction picks, on each format call, which formatter method wraps the first argument
 * expression. Unknown names are accepted when constructing and rejected only when formatting.
 */
using System;

using GrapeCity.Enterprise.Analysis.Modeling.Query.DataProvider.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.SqlBuilder;

using DataType = GrapeCity.Enterprise.Analysis.Modeling.Query.Data.Abstractions.DataType;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.Functions.Builders.Math
{
    internal class MathFunctionBuilder : FunctionBuilder
    {
        private readonly string _functionName;
        private readonly FunctionFormatter _formatter;
        private const DataType _returnType = DataType.Decimal;

        internal MathFunctionBuilder(string functionName, FunctionFormatter formatter) : base(DataType.Decimal)
        {
            _functionName = functionName;
            _formatter = formatter;
        }

        public override string FunctionName => _functionName;

        protected override string OnFormatValue(SqlExpressionDescriptor[] arguments)
        {
            // Name matching is exact and case-sensitive, so "sqrt" does not match "Sqrt". Only the
            // first argument is read: extra arguments are ignored, and an empty array throws
            // IndexOutOfRangeException.
            switch (_functionName)
            {
                case "Sqrt":
                    return _formatter.FormatSqrt(arguments[0].SqlExpression);
                case "Abs":
                    return _formatter.FormatAbs(arguments[0].SqlExpression);
                default:
                    // Reached for any name other than Sqrt or Abs.
                    throw new NotSupportedException($"Function {_functionName} is not supported");
            }
        }
    }
}
