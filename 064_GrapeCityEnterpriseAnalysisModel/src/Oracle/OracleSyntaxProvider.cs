using System;

using GrapeCity.Enterprise.Analysis.Modeling.Query.Abstractions.LocalEntity;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataProvider.Abstractions;

namespace GrapeCity.Enterprise.AnalysisModel.ProviderInfo.Oracle
{
    internal sealed class OracleSyntaxProvider : SyntaxProvider
    {
        private readonly LiteralFormatter _formatter = new OracleLiteralFormatter();
        private readonly FunctionFormatter _functionFormatter = new OracleFunctionFormatter();

        public override LiteralFormatter LiteralFormatter
        {
            get { return _formatter; }
        }

        public override FunctionFormatter FunctionFormatter
        {
            get { return _functionFormatter; }
        }

        public override LocalEntityGenerator LocalEntityGenerator => new OracleGenerator(LiteralFormatter, DelimitedIdentifierFormat);

        public override NullValueConverter GetNullValueConverter()
        {
            return new OracleNullValueConverter(FunctionFormatter);
        }
        public override String DelimitedIdentifierFormat
        {
            // Double-quoted identifiers are case-sensitive in Oracle, so "Orders" and ORDERS name
            // different objects.
            get { return "\"{0}\""; }
        }

        public override String TrueConstant
        {
            // Booleans render as the numbers 1 and 0.
            get { return "1"; }
        }

        public override String FalseConstant
        {
            get { return "0"; }
        }

        public override Int32 MaxIdentifierLength
        {
            get { return 30; }
        }

        public override string ParameterReferenceFormat
        {
            // Produces markers such as :SchemaName, the same form the row-count query uses.
            get { return ":{0}"; }
        }
    }
}
