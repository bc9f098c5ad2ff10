/*
 * Builds a two-argument string concatenation through the dialect FunctionFormatter, with a String
 * result type and the base nullability and aggregation rules. Any Guid-typed operand is first
 * converted to text with FormatText.
 */
using GrapeCity.Enterprise.Analysis.Modeling.Query.Data.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataProvider.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.SqlBuilder;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.Functions.Builders.Text
{
    class ConcatFunctionBuilder : FunctionBuilder
    {
        private readonly FunctionFormatter _formatter;
        private const DataType _returnType = DataType.String;

        public ConcatFunctionBuilder(FunctionFormatter formatter) : base(DataType.String)
        {
            _formatter = formatter;
        }

        public override string FunctionName
        {
            get { return "Concat"; }
        }

        protected override string OnFormatValue(SqlExpressionDescriptor[] arguments)
        {
            // Only the first two arguments are used. The Guid conversion overwrites SqlExpression
            // on the caller's descriptor objects, so they keep the converted text after Build
            // returns.
            CastGuidIfNecessary(arguments[0]);
            CastGuidIfNecessary(arguments[1]);

            return _formatter.FormatConcat(arguments[0].SqlExpression, arguments[1].SqlExpression);
        }

        private void CastGuidIfNecessary(SqlExpressionDescriptor sqlExpressionDescriptor)
        {
            if (sqlExpressionDescriptor.ExpressionReturnType != DataType.Guid) return;

            // Other types are left untouched; "36" is passed through as FormatText's second
            // argument.
            sqlExpressionDescriptor.SqlExpression = _formatter.FormatText(sqlExpressionDescriptor.SqlExpression, "36");
        }
    }
}
