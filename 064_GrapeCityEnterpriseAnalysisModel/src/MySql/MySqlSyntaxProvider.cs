using GrapeCity.Enterprise.Analysis.Modeling.Query.Abstractions.LocalEntity;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataProvider.Abstractions;

namespace GrapeCity.Enterprise.AnalysisModel.ProviderInfo.MySql
{
    internal sealed class MySqlSyntaxProvider : SyntaxProvider
    {
        private readonly LiteralFormatter _formatter = new MySqlLiteralFormatter();
        private readonly FunctionFormatter _functionFormatter = new MySqlFunctionFormatter();

        public override LiteralFormatter LiteralFormatter => _formatter;

        public override FunctionFormatter FunctionFormatter => _functionFormatter;

        public override LocalEntityGenerator LocalEntityGenerator => new MySqlGenerator(LiteralFormatter, DelimitedIdentifierFormat);

        /// <summary>
        /// Backticks quote identifiers, so for example Order becomes `Order` and reserved words can
        /// be used as names.
        /// </summary>
        public override string DelimitedIdentifierFormat => "`{0}`";

        /// <summary>
        /// Booleans are written as the keywords True and False rather than 1 and 0.
        /// </summary>
        public override string TrueConstant => "True";

        public override string FalseConstant => "False";
    }
}
