/*
 * Gives the shared syntax contract its MySQL spellings: identifiers go in backticks and booleans
 * are written as True and False. Literal and function formatting go to MySQL formatter instances,
 * each created once per provider.
 */
using GrapeCity.DataModel.SemanticModeling;
using GrapeCity.DataModel.SemanticModeling.Extensibility;
using GrapeCity.DataModel.SemanticModeling.RelationalModel;

namespace GrapeCity.DataModel.DataProviders.MySQL
{
    internal sealed class MySqlSyntaxProvider : SyntaxProvider
    {
        private readonly LiteralFormatter _formatter = new MySqlLiteralFormatter();
        private readonly FunctionFormatter _functionFormatter = new MySqlFunctionFormatter();

        public override LiteralFormatter LiteralFormatter => _formatter;

        public override FunctionFormatter FunctionFormatter => _functionFormatter;

        /// <summary>
        /// Example: the identifier orders becomes `orders`.
        /// </summary>
        public override string DelimitedIdentifierFormat => "`{0}`";

        public override string TrueConstant => "True";

        public override string FalseConstant => "False";
    }
}
