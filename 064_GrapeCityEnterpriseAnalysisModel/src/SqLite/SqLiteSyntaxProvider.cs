using GrapeCity.Enterprise.Analysis.Modeling.Query.DataProvider.Abstractions;

namespace GrapeCity.Enterprise.AnalysisModel.ProviderInfo.SqLite
{
    /// <summary>
    /// SQLite dialect: bracket-quoted identifiers; limits, constants and parameters use the base
    /// behavior.
    /// </summary>
    internal sealed class SqLiteSyntaxProvider : SyntaxProvider
    {
        private readonly LiteralFormatter _formatter = new SQLiteLiteralFormatter();

        private readonly FunctionFormatter _functionFormatter = new SqLiteFunctionFormatter();

        /// <summary>
        /// Gets the literal formatter.
        /// </summary>
        /// <value>The literal formatter.</value>
        public override LiteralFormatter LiteralFormatter
        {
            get { return _formatter; }
        }

        /// <summary>
        /// Gets the function formatter.
        /// </summary>
        /// <value>The function formatter.</value>
        public override FunctionFormatter FunctionFormatter
        {
            get { return _functionFormatter; }
        }

        /// <summary>
        /// Identifier format for <see cref="System.String.Format(string,object[])"/>
        /// </summary>
        public override string DelimitedIdentifierFormat
        {
            get { return "[{0}]"; }
        }
    }
}
