/*
 * One builder class serves both Left and Right, chosen by the name given at construction. Each is
 * formatted as a two-argument call through the dialect FunctionFormatter, with a String result.
 */
using GrapeCity.Enterprise.Analysis.Modeling.Query.Data.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataProvider.Abstractions;
using System;
using GrapeCity.Enterprise.Analysis.Modeling.Query.SqlBuilder;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.Functions.Builders.Text
{
    class SideSubstringFunctionBuilder : FunctionBuilder
    {
        private readonly string _functionName;
        private readonly FunctionFormatter _formatter;
        private const DataType _returnType = DataType.String;

        internal SideSubstringFunctionBuilder(string functionName, FunctionFormatter formatter) : base(DataType.String)
        {
            _functionName = functionName;
            _formatter = formatter;
        }

        public override string FunctionName => _functionName;

        protected override string OnFormatValue(SqlExpressionDescriptor[] arguments)
        {
            // The name is checked only when Build runs: a builder made with any other name
            // constructs fine but throws NotSupportedException here. The first argument is the
            // text and the second the character count, as DoesNotBeginWith passes them.
            switch(_functionName)
            {
                case "Left":
                    return _formatter.FormatLeft(arguments[0].SqlExpression, arguments[1].SqlExpression);
                case "Right":
                    return _formatter.FormatRight(arguments[0].SqlExpression, arguments[1].SqlExpression);
            }            
            throw new NotSupportedException($"Function {_functionName} is not supported");
        }

    }
}
