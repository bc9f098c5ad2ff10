/*
 * Supplies PostgreSQL settings for local entity generation: plain TEMPORARY tables and a mapping
 * from four CLR type names to PostgreSQL column types, leaving all else to the base generator.
 */
using GrapeCity.Enterprise.Analysis.Modeling.Query.Abstractions.LocalEntity;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataProvider.Abstractions;
using System;

namespace GrapeCity.Enterprise.AnalysisModel.ProviderInfo.PostgreSql
{
  internal class PostgreSqlGenerator : LocalEntityGenerator
  {
    internal PostgreSqlGenerator(LiteralFormatter literalFormatter, string DelimitedIdentifierFormat)
      : base(literalFormatter, DelimitedIdentifierFormat)
    {
    }

    protected override string TEMPORARY_KEYWORD => "TEMPORARY";

    protected override void GenerateTypeMapping()
    {
      // Strings map to unbounded TEXT; doubles map to FLOAT rather than a fixed-scale
      // decimal.
      this._typeMapping.Add("System.String", "TEXT");
      this._typeMapping.Add("System.DateTime", "timestamp");
      this._typeMapping.Add("System.Double", "FLOAT");
      // Int16 maps to smallint, whose two-byte range matches Int16.
      this._typeMapping.Add("System.Int16", "smallint");
    }
  }
}
