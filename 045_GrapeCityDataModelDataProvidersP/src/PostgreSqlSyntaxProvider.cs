/*
 * Supplies PostgreSQL's SQL syntax rules through SyntaxProvider overrides: identifier quoting,
 * boolean literals, parameter placeholders, the identifier length limit and the formatters for
 * literals and functions.
 */
using GrapeCity.DataModel.SemanticModeling.Extensibility;
using GrapeCity.DataModel.SemanticModeling.RelationalModel;

namespace GrapeCity.DataModel.DataProviders.PostgreSQL
{
    internal sealed class PostgreSqlSyntaxProvider : SyntaxProvider
    {
        private readonly FunctionFormatter _functionFormatter = new PostgreSqlFunctionFormatter();
        private readonly LiteralFormatter _literalFormatter = new PostgreSqlLiteralFormatter();

        public override LiteralFormatter LiteralFormatter => _literalFormatter;

        public override FunctionFormatter FunctionFormatter => _functionFormatter;

        /// <summary>
        /// An identifier such as Order becomes "Order", so reserved words and mixed case are kept
        /// as written.
        /// </summary>
        public override string DelimitedIdentifierFormat => "\"{0}\"";

        public override string TrueConstant => "TRUE";

        public override string FalseConstant => "FALSE";

        public override string ParameterReferenceFormat => ":{0}";

        /// <summary>
        /// PostgreSQL truncates identifiers longer than 63 bytes by default.
        /// </summary>
        public override int MaxIdentifierLength => 63;
    }
}
