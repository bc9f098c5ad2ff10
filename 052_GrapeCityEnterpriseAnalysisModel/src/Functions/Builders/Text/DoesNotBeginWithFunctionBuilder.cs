/*
 * Produces the SQL condition for DoesNotBeginWith. A literal prefix becomes a pattern with a
 * trailing wildcard for FormatDoesNotBeginWith. Otherwise the builder composes Length, Left and
 * NotEqualTo through the ExpressionBuilderManager, comparing the leading characters of the first
 * argument with the second. The result type is Boolean.
 */
using GrapeCity.Enterprise.Analysis.Modeling.Query.Data.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataProvider.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.SqlBuilder;
using System.Linq;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.Functions.Builders.Text
{
    internal class DoesNotBeginWithFunctionBuilder : FunctionBuilder
    {
        private readonly ExpressionBuilderManager _builderMgr;
        private readonly FunctionFormatter _formatter;
        private readonly LiteralFormatter _literalFormatter;
        private const DataType ReturnType = DataType.Boolean;

        internal DoesNotBeginWithFunctionBuilder(ExpressionBuilderManager builderMgr, FunctionFormatter formatter, LiteralFormatter literalFormatter)
            : base(DataType.Boolean)
        {
            _builderMgr = builderMgr;
            _formatter = formatter;
            _literalFormatter = literalFormatter;
        }

        public override string FunctionName
        {
            get { return "DoesNotBeginWith"; }
        }

        protected override string OnFormatValue(SqlExpressionDescriptor[] arguments)
        {
            var literalDescriptor = arguments[1] as SqlLiteralExpressionDescriptor;
            if (literalDescriptor != null)
            {
                var literalValue = literalDescriptor.LiteralValue;

                // Only a trailing % is added, so ab becomes ab%, which anchors the pattern at the
                // start of the text.
                var literal = _literalFormatter.Format(DataType.String, $"{literalValue}%").FirstOrDefault();

                return _formatter.FormatDoesNotBeginWith(arguments[0].SqlExpression, literal);
            }
            else
            {
                // For t.Code and t.Prefix this builds Left(t.Code, Length(t.Prefix)) not equal to
                // t.Prefix, with each step formatted by the builder registered under that name.
                var rightDescripte = arguments[1];
                var leftLengthDescripte = _builderMgr.Build("Length", rightDescripte);
                var leftChars = _builderMgr.Build("Left", arguments[0], leftLengthDescripte);

                var notEqualDescriptor = _builderMgr.Build("NotEqualTo", leftChars, rightDescripte);

                return notEqualDescriptor.SqlExpression;
            }
        }
    }
}
