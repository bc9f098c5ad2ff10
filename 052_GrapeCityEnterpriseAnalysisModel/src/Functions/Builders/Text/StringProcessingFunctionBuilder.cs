/*
 * One builder class serves the single-argument String transforms Lower, Upper, RightTrim and
 * LeftTrim. The name given at construction picks the transform, and each is formatted through the
 * matching FunctionFormatter method.
 */
using GrapeCity.Enterprise.Analysis.Modeling.Query.Data.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataProvider.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.SqlBuilder;
using System;
namespace GrapeCity.Enterprise.Analysis.Modeling.Query.Functions.Builders.Text
{
    class StringProcessingFunctionBuilder : FunctionBuilder
    {
        private readonly string _functionName;
        private readonly FunctionFormatter _formatter;
        private const DataType _returnType = DataType.String;

        internal StringProcessingFunctionBuilder(string functionName, FunctionFormatter formatter) : base(DataType.String)
        {
            _functionName = functionName;
            _formatter = formatter;
        }

        public override string FunctionName => _functionName;

        protected override string OnFormatValue(SqlExpressionDescriptor[] arguments)
        {
            // Names are matched case-sensitively; any other name, for example "Trim", passes
            // construction but throws NotSupportedException when Build is called. Only
            // arguments[0] is formatted, while base nullability and aggregation still consider
            // every argument.
            switch (_functionName)
            {
                case "Lower":
                    return _formatter.FormatLower(arguments[0].SqlExpression);
                case "Upper":
                    return _formatter.FormatUpper(arguments[0].SqlExpression);
                case "RightTrim":
                    return _formatter.FormatRightTrim(arguments[0].SqlExpression);
                case "LeftTrim":
                    return _formatter.FormatLeftTrim(arguments[0].SqlExpression);
            }              
            throw new NotSupportedException($"Function {_functionName} is not supported.");
        }

    }
}
