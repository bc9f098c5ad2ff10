/*
 * Builds the Oracle query text that supplies a local entity's rows, either from a data packet or,
 * when none is given, from one placeholder row picked by each attribute's type. Each data row
 * turns into a SELECT of formatted literals aliased to the attribute bindings FROM dual, and all
 * rows are chained with UNION ALL. Temporary tables use GLOBAL TEMPORARY, and table names are
 * limited to 30 characters.
 */
using GrapeCity.Enterprise.Analysis.Modeling.Query.Abstractions.LocalEntity;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Data.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataProvider.Abstractions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.Enterprise.AnalysisModel.ProviderInfo.Oracle
{
  internal class OracleGenerator : LocalEntityGenerator
  {

    internal OracleGenerator(LiteralFormatter literalFormatter, string DelimitedIdentifierFormat)
       : base(literalFormatter, DelimitedIdentifierFormat)
    {
    }

    /// <summary>
    /// Oracle creates temporary tables with CREATE GLOBAL TEMPORARY TABLE, so the keyword has two
    /// words.
    /// </summary>
    protected override string TEMPORARY_KEYWORD
    {
      get
      { return "GLOBAL TEMPORARY"; }
    }

    protected override string CreateQueryText(ILocalEntity entity, ILocalDataPacket dataPacket)
    {
      // With no packet, a single placeholder row still carries the entity's column names and
      // types.
      if (dataPacket == null) return CreateDummySql(entity);
      // If Data holds no rows, selectList stays empty and the joined result is an empty string.
      List<string> selectList = new List<string>();
      foreach (IEnumerable<string> dataRow in dataPacket.Data)
      { //一行一行
        List<string> dataSubList = new List<string>();
        // i walks the attributes alongside the row's values, so value i is formatted and aliased
        // by entity.Attributes[i].
        int i = 0;
        foreach (string dataValue in dataRow)
        { //一列一列
          string styleResult = GetDatabaseStyle(dataValue, entity.Attributes[i].CLRDataTypeName);
          dataSubList.Add(styleResult + " AS " + entity.Attributes[i].Binding);
          i++;
        }
        string selectSql = "SELECT " + string.Join(",", dataSubList) + " FROM dual";
        selectList.Add(selectSql);
      }
      // UNION ALL keeps every data row, including repeated ones.
      return string.Join(" UNION ALL ", selectList);
    }

    private string CreateDummySql(ILocalEntity entity)
    {
      List<string> temp = new List<string>();
      foreach (ILocalAttribute attribute in entity.Attributes)
      {
        string value = string.Empty;
        // Number and Int both get "1"; any other type keeps the empty starting value before
        // formatting.
        switch (GetDataType(attribute.CLRDataTypeName))
        {
          case DataType.Number:
          case DataType.Int:
            value = "1";
            break;
          case DataType.String:
            value = "dummy";
            break;
          case DataType.DateTime:
            value = "2008-01-09 11:11:11";
            break;
        }
        temp.Add(GetDatabaseStyle(value, attribute.CLRDataTypeName) + " as " + attribute.Binding);
      }
      return "select " + string.Join(",", temp) + " from dual";
    }
    protected override bool IsNeedPretreat => false;

    protected override string TableNameFormat(string value)
    {
      // A 45-character name keeps its first 30 characters; names of 30 or fewer pass unchanged.
      return base.TableNameFormat(value.Length > 30 ? value.Substring(0, 30) : value);
    }
  }
}
