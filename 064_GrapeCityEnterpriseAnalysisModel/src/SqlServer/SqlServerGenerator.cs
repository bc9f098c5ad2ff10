/*
 * Adapts local entity generation to SQL Server: temporary tables get the # prefix, four CLR types
 * map to SQL Server column types, and the base insert values are wrapped in a derived table that
 * names its own columns.
 */
using GrapeCity.Enterprise.Analysis.Modeling.Query.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Abstractions.LocalEntity;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataProvider.Abstractions;
using System;
using System.Data;
using System.Linq;
using System.Text;

namespace GrapeCity.Enterprise.AnalysisModel.ProviderInfo.SqlServer
{
  internal class SqlServerGenerator : LocalEntityGenerator
  {
    internal SqlServerGenerator(LiteralFormatter literalFormatter, string DelimitedIdentifierFormat)
      : base(literalFormatter, DelimitedIdentifierFormat)
    {
    }

    /// <summary>
    /// SQL Server treats a table name starting with # as a local temporary table.
    /// </summary>
    protected override string TEMPORARY_PREFIXED { get => "#"; }

    protected override string CreateInsertStatementValues(ILocalEntity entity, ILocalDataPacket dataPacket)
    {
      string drv = base.CreateInsertStatementValues(entity, dataPacket);
      // No base values means no insert source, so an empty string is returned rather than a
      // wrapper around nothing.
      if (string.IsNullOrEmpty(drv))
      {
        return string.Empty;
      }
      var fieldBuffer = entity.Attributes.Select(a => @"[drvd]." + a.Binding);
      StringBuilder sql = new StringBuilder();
      sql.AppendLine("SELECT");
      sql.AppendLine(string.Join(",", fieldBuffer));
      sql.AppendLine("FROM (" + drv + ")");
      // For bindings A and B the result reads SELECT [drvd].A,[drvd].B FROM (<base text>)
      // drvd(A,B), so the column list names the derived table's columns; a null binding adds an
      // empty name.
      sql.AppendLine("drvd(" + string.Join(",", entity.Attributes.Select(a => (a.Binding ?? ""))) + ")");
      return sql.ToString();
    }

    protected override void GenerateTypeMapping()
    {
      // Strings are unbounded and doubles are stored with 10 decimal places.
      this._typeMapping.Add("System.String", "NVARCHAR(MAX)");
      this._typeMapping.Add("System.DateTime", "DATETIME2");
      this._typeMapping.Add("System.Double", "DECIMAL(18,10)");
      this._typeMapping.Add("System.Int16", "SMALLINT");
    }
  }
}
