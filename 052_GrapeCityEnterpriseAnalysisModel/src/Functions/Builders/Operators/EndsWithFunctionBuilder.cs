using System;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Data.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataProvider.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.SqlBuilder;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.Functions.Builders.Operators
{
    /// <summary>
    /// Determines whether a string ('') ends with a specified prefix ('.
    /// </summary>
    internal class EndsWithFunctionBuilder : FunctionBuilder
    {
        private readonly ExpressionBuilderManager _builderMgr;
        private const string SqlFormatString = "{0} LIKE {1}";

        private readonly string _literalPrefix;
        private readonly string _literalSuffix;

        // Defining internal constructor so that we can control what instances get created in the context of a FunctionCollection (which is not supposed
        // to be).
        internal EndsWithFunctionBuilder(
            LiteralFormatter literalFormatter,
            ExpressionBuilderManager builderMgr)
            : base(DataType.Boolean)
        {
            if (builderMgr == null)
            {
                throw new ArgumentNullException("builderMgr");
            }

            _builderMgr = builderMgr;

            // Format a literal with a string value that is undefined (empty string would be equivalent, but if empty strings are prohibited for the
            // current data provider this will fail).
            var result = literalFormatter.Format(DataType.String, "samplestring")[0].Replace("samplestring", "");

            // Since the literal - in the most general case -- requires some dignitus the prefix and suffix (which may or may not be empty strings) are
            // removed from the string prior to doing further formatting.
            _literalPrefix = result.Length >= 2 ? result.Substring(0, result.Length - 1) : string.Empty;
            _literalSuffix = result.Length > 0 ? result[result.Length - 1].ToString() : string.Empty;
        }

        public override string FunctionName
        {
            get { return "EndsWith"; }
        }

        protected override string FormatString
        {
            get { return SqlFormatString; }
        }

        /// <summary>
        /// Mirrors BeginsWith, except that the wildcard leads the value and the composed route uses
        /// Right in place of Left.
        /// </summary>
        protected override string OnFormatValue(SqlExpressionDescriptor[] arguments)
        {
            var literalIdentified = arguments[1].SqlExpression.StartsWith(_literalPrefix) &&
                                    arguments[1].SqlExpression.EndsWith(_literalSuffix);

            if (literalIdentified)
            {
                // Strip the literal markers and do a dirty job at checking whether the string contains any patterns which can not be directly
                // translated into SQL LIKE patterns. If so, then use function composition instead.
                var unescapedLiteralValue = arguments[1].SqlExpression.Substring(
                    _literalPrefix.Length,
                    arguments[1].SqlExpression.Length -
                        _literalPrefix.Length - _literalSuffix.Length);

                // Quoted values may carry escapes that a leading '%' could split, so they take the
                // composed route.
                var noSoleQuotes = !unescapedLiteralValue.Contains("'");
                var noMatchingMetachars = unescapedLiteralValue.IndexOfAny(LikeWildcards) < 0;
                if (noSoleQuotes && noMatchingMetachars)
                {
                    // The wildcard follows the opening marker, so a suffix of xyz is matched with
                    // the pattern %xyz.
                    var newLiteralValue = _literalPrefix + '%' + unescapedLiteralValue + _literalSuffix;
                    return string.Format(
                        SqlFormatString,
                        arguments[0].SqlExpression,
                        newLiteralValue);
                }
            }

            // EndsWith(string, string) is just a special form of EqualTo(Right(String, Length(String)), String
            var stringSqlDescriptor = arguments[0];
            var postfixSqlDescriptor = arguments[1];
            // The suffix's SQL text is emitted twice in the composed form, once inside Length and
            // once in the comparison.
            var lengthSqlDescriptor = _builderMgr.Build("Length", new[] { postfixSqlDescriptor });
            var rightSqlDescriptor = _builderMgr.Build("Right", new[] { stringSqlDescriptor, lengthSqlDescriptor });

            var resultSqlDescriptor = _builderMgr.Build("EqualTo", new[] { rightSqlDescriptor, postfixSqlDescriptor });

            return resultSqlDescriptor.SqlExpression;
        }

        private static readonly char[] LikeWildcards = new[] { '[', ']', '%', '_' };
    }
}
