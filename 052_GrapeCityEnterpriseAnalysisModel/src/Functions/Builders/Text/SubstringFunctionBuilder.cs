/*
 * Formats a three-argument Substring through the dialect FunctionFormatter, with a String result;
 * nullability and aggregation come from the arguments by the base rules.
 */
using GrapeCity.Enterprise.Analysis.Modeling.Query.Data.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataProvider.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.SqlBuilder;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.Functions.Builders.Text
{
    internal class SubstringFunctionBuilder : FunctionBuilder
    {
        private readonly FunctionFormatter _formatter;
        private const DataType _returnType = DataType.String;
        internal SubstringFunctionBuilder(FunctionFormatter formatter) : base(DataType.String)
        {
            _formatter = formatter;
        }

        public override string FunctionName
        {
            get { return "Substring"; }
        }

        protected override string OnFormatValue(SqlExpressionDescriptor[] arguments)
        {
            // The three SQL texts are passed in order and unchanged, so at least three arguments
            // are required; FunctionFormatter decides how the dialect reads them.
            return _formatter.FormatSubstring(arguments[0].SqlExpression, arguments[1].SqlExpression, arguments[2].SqlExpression);
        }
    }
}
