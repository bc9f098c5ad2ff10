using System;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Data.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataProvider.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.SqlBuilder;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.Functions.Builders.Operators
{
    /// <summary>
    /// Determines whether a string ('') begins with a specified prefix ('.
    /// </summary>
    internal class BeginsWithFunctionBuilder : FunctionBuilder
    {
        private readonly ExpressionBuilderManager _builderMgr;
        private const string SqlFormatString = "{0} LIKE {1}";

        private readonly string _literalPrefix;
        private readonly string _literalSuffix;

        // Defining internal constructor so that we can control what instances get created in the context of a FunctionCollection (which is not supposed
        // to be).
        internal BeginsWithFunctionBuilder(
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
            get { return "BeginsWith"; }
        }

        protected override string FormatString
        {
            get { return SqlFormatString; }
        }

        /// <summary>
        /// Two routes: a LIKE pattern when the second argument is a plain quoted literal, otherwise
        /// Left/Length/EqualTo composition built through the builder manager.
        /// </summary>
        protected override string OnFormatValue(SqlExpressionDescriptor[] arguments)
        {
            // With empty markers every expression counts as a literal, so the checks below are the
            // only guard before the LIKE route.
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

                // A quote inside the value means escaping is present, and adding '%' could break
                // it, so such values take the composed route.
                var noSoleQuotes = !unescapedLiteralValue.Contains("'");
                // LIKE treats these characters as patterns, so a value containing them would match
                // more than a plain prefix.
                var noMatchingMetachars = unescapedLiteralValue.IndexOfAny(LikeWildcards) < 0;
                if (noSoleQuotes && noMatchingMetachars)
                {
                    // The wildcard goes after the value and inside the closing marker, so a prefix
                    // of abc is matched with the pattern abc%.
                    var newLiteralValue = _literalPrefix + unescapedLiteralValue + '%' + _literalSuffix;
                    return string.Format(
                        SqlFormatString,
                        arguments[0].SqlExpression,
                        newLiteralValue);
                }
            }

            // BeginsWith(string, string) is just a special form of EqualTo(Left(String, Length(String)), String
            var stringSqlDescriptor = arguments[0];
            var prefixSqlDescriptor = arguments[1];
            // The prefix descriptor is used twice, for its length and for the comparison, so its
            // SQL text appears twice in the output.
            var lengthSqlDescriptor = _builderMgr.Build("Length", new[] { prefixSqlDescriptor });
            var leftSqlDescriptor = _builderMgr.Build("Left", new[] { stringSqlDescriptor, lengthSqlDescriptor });

            // EqualTo brings its own null handling, so the result may contain IS NULL clauses
            // rather than a bare equality.
            var resultSqlDescriptor = _builderMgr.Build("EqualTo", new[] { leftSqlDescriptor, prefixSqlDescriptor });

            return resultSqlDescriptor.SqlExpression;
        }

        /// <summary>
        /// Only these four characters are screened; other characters special to a given provider
        /// are not.
        /// </summary>
        private static readonly char[] LikeWildcards = new[] { '[', ']', '%', '_' };
    }
}
