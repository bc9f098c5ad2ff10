using GrapeCity.DataModel.SemanticModeling.Extensibility;
using GrapeCity.DataModel.SemanticModeling.RelationalModel;

// ReSharper disable once CheckNamespace
namespace GrapeCity.DataModel.DataProviders.SQLite
{
    /// <summary>
    /// SQLite dialect: bracket-quoted identifiers; limits, constants and parameters use the base
    /// behavior.
    /// </summary>
    internal sealed class SqLiteSyntaxProvider : SyntaxProvider
    {
        private readonly LiteralFormatter _formatter = new SQLiteLiteralFormatter();

        private readonly FunctionFormatter _functionFormatter = new SqLiteFunctionFormatter();

        public override LiteralFormatter LiteralFormatter => _formatter;

        public override FunctionFormatter FunctionFormatter => _functionFormatter;

        public override string DelimitedIdentifierFormat => "[{0}]";
    }
}
