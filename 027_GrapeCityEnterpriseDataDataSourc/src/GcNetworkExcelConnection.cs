/*
 * Excel connection for workbooks fetched over the network. Whenever the connection string changes,
 * its options are parsed into an ExcelOptionModel and the cached table schema is cleared.
 * PrepareQuerySourceData downloads and parses the workbook for queries and refreshes the schema
 * cache as a side effect. Schema requests are answered from that cache, which is first filled from
 * a user schema definition or a separate download if it is empty.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using Fennetix.Data.Common.Network;
using GrapeCity.Data.DataSource.Common.Abstraction.Exceptions;
using GrapeCity.Enterprise.Data.DataSource.Common.AdoBase;
using GrapeCity.Enterprise.Data.DataSource.Common.Parameter;
using GrapeCity.Enterprise.Data.DataSource.Common.Provider;
using GrapeCity.Enterprise.Data.DataSource.Common.Schema;
using GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor;
using GrapeCity.Enterprise.Data.DataSource.Extension;
using Newtonsoft.Json;
using Serilog;

#nullable enable
namespace GrapeCity.Enterprise.Data.DataSource.Excel;

internal class GcNetworkExcelConnection : NetworkDataSourceConnection, IGetUnifiedSchema
{
  private readonly ILogger _logger;
  /// <summary>
  /// Table names with their column names and CLR types; null means the cache is not loaded yet.
  /// </summary>
  private List<(string TableName, IEnumerable<(string ColumnName, Type DataType)> Columns)>? _tableSchemaCache;
  public GcNetworkExcelConnection(string connectionString) : base(connectionString)
  {
    _logger = Log.ForContext<GcNetworkExcelConnection>();
  }

  /// <summary>
  /// Also passed to the download made when the schema cache is filled without query data.
  /// </summary>
  public override TimeSpan? RequestTimeout => TimeSpan.FromMinutes(2);

  private GcExcelHelper.ExcelOptionModel _excelOptionModel = new();
  protected override void OnConnectionStringChanged(string newConnectionString)
  {
    // Options are reset to their defaults before parsing, so nothing survives from the previous
    // string. bool.Parse throws for values other than true or false, while a missing or unparsable
    // SIP falls back to the default policy.
    _excelOptionModel.Password = null;
    _excelOptionModel.AutoColumnName = true;
    _excelOptionModel.AllowHiddenSheets = false;
    _excelOptionModel.AllowDBNull = false;
    _excelOptionModel.SchemaInferPolicy = GcExcelHelper.DefaultSchemaInferPolicy;
    var dbBuilder = new GCConnectionStringBuilder(newConnectionString);
    _excelOptionModel.AutoColumnName = bool.Parse(dbBuilder.GetItem("AutoColumnName")??"true");
    _excelOptionModel.AllowHiddenSheets =bool.Parse(dbBuilder.GetItem("AllowHiddenSheets") ?? "false");
    _excelOptionModel.AllowDBNull = bool.Parse(dbBuilder.GetItem("AllowDBNull")??"false");  
    _excelOptionModel.Password = dbBuilder.GetItem("FilePassword");
    _excelOptionModel.SchemaInferPolicy = int.TryParse(dbBuilder.GetItem("SIP"), out var sip) ? sip : GcExcelHelper.DefaultSchemaInferPolicy;
    _tableSchemaCache = null;
    base.OnConnectionStringChanged(newConnectionString);
  }
  /// <summary>
  /// Because this is an iterator, nothing runs until the result is enumerated, so load errors and
  /// the NoAvailableWorksheet exception surface on the first MoveNext.
  /// </summary>
  public override IEnumerable<SourceTable> PrepareQuerySourceData(Stream responseStream)
  {

    var workbook = GcExcelHelper.LoadExcelData(responseStream, _excelOptionModel.Password);
    var targetTables = GcExcelHelper.LoadExcelFileDataTables(workbook, _excelOptionModel);
    if (!targetTables.Any())
    {
      throw new GcException(GcErrorCode.NoAvailableWorksheet);
    }

    // Passes the freshly read columns to the cache, though a SchemaDefinition in the connection
    // string still takes precedence over them.
    LoadTableSchemaCache(targetTables.Select(r => (r.TableName, r.Columns.AsEnumerable())).ToList());
    foreach (var temp in targetTables)
    {
      var sourceData = temp.GetEquivalentSourceTable();
      yield return new SourceTable(false)
      {
        TableName = sourceData.TableName,
        Columns = sourceData.Columns,
        Rows = sourceData.Rows,
      };
    }
  }
  protected override DataTable GetSchemaImpl(string collectionName, string[]? restrictionValues)
  {
    if (_tableSchemaCache == null)
    {
      LoadTableSchemaCache();
    }
    // Collection names match case-insensitively. The five unsupported kinds yield empty schemas,
    // and any other name throws InvalidOperation with the name attached.
    switch (collectionName.ToLower())
    {
      case "tables":
        return GetTablesSchema(restrictionValues);
      case "columns":
        return GetColumnsSchema(restrictionValues);
      case "views":
      case "procedures":
      case "procedure parameters":
      case "foreignkeys":
      case "uniquecolumns":
        return SchemaUnifierBase.CreateEmptySchema(collectionName);
    }
    throw new GcException(GcErrorCode.InvalidOperation)
      .AddInfo("CollectionName", collectionName);
  }

  private DataTable GetTablesSchema(string[]? restrictionValues)
  {
    var result = SchemaUnifierBase.CreateEmptyTableCollectionSchema();
    // Restrictions are read as a list of table names, matched case-insensitively in any position;
    // a null or empty array returns every cached table.
    var relatedTables = _tableSchemaCache!.Where(f => restrictionValues == null || restrictionValues.Length == 0 || restrictionValues.Contains(f.TableName, StringComparer.InvariantCultureIgnoreCase));
    foreach (var t in relatedTables)
    {
      var record = result.NewRow();
      record[nameof(SchemaTable.TableName)] = t.TableName;
      result.Rows.Add(record);
    }
    return result;
  }

  private DataTable GetColumnsSchema(string[]? restrictionValues)
  {
    var result = SchemaUnifierBase.CreateEmptyColumnCollectionSchema();
    // Uses the same table filter as GetTablesSchema, and each column of a matching table becomes
    // one row.
    var relatedTables = _tableSchemaCache!.Where(f => restrictionValues == null || restrictionValues.Length == 0
                                                      || restrictionValues.Contains(f.TableName,
                                                        StringComparer.InvariantCultureIgnoreCase));
    foreach (var t in relatedTables)
    {
      foreach (var c in t.Columns)
      {
        var record = result.NewRow();
        record[nameof(SchemaColumn.ColumnName)] = c.ColumnName;
        record[nameof(SchemaColumn.DataType)] = c.DataType;
        record[nameof(SchemaColumn.TableName)] = t.TableName;
        record[nameof(SchemaColumn.IsContainTimeZone)] = false;
        result.Rows.Add(record);
      }
    }

    return result;
  }

  /// <summary>
  /// The sources, in order of precedence, are a SchemaDefinition JSON item in the connection
  /// string, whose renamed tables and columns and mapped CLR types are used; then the tableSchema
  /// argument; and otherwise a fresh download of the workbook, parsed with the current options just
  /// to read its column names and types.
  /// </summary>
  private void LoadTableSchemaCache(List<(string tableName, IEnumerable<(string ColumnName, Type type)> column)>? tableSchema = null)
  {
    var builder = new GCConnectionStringBuilder(this.ConnectionString);
    if (builder.GetItem("SchemaDefinition") is string schema)
    {
      var us = JsonConvert.DeserializeObject<GrapeCity.Data.DataSource.Common.DataType.UserSchema>(schema);
      _tableSchemaCache = us.Tables.Select(t => (
        t.NewTableName,
        t.Columns.Select(c=>(c.NewColumnName,GrapeCity.Data.DataSource.Common.DataType.UserSchema.GetClrType(c.DataType)))
      )).ToList();
    }
    else if (tableSchema is not null)
    {
      _tableSchemaCache = tableSchema;
    }
    else
    {
      var loadedSchema = new List<(string TableName, IEnumerable<(string ColumnName, Type DataType)> Columns)>();
      // The stream is disposed when this method returns, after the workbook has been parsed.
      using var stream = (SourceLoaderProvider.GetLoader(this.ConnectionString) as NetSourceLoader).LoadWithParameters(this.ConnectionString, null, RequestTimeout);
      var workbook = GcExcelHelper.LoadExcelData(stream, _excelOptionModel.Password);
      foreach (var temp in GcExcelHelper.LoadExcelFileDataTables(workbook, _excelOptionModel))
      {
        loadedSchema.Add((temp.TableName, temp.Columns));
      }
      _tableSchemaCache = loadedSchema;
    }
  }

  #region IGetUnifiedSchema Members

  /// <summary>
  /// All three interface overloads go to GetSchemaImpl, which defaults to Tables with no
  /// restrictions.
  /// </summary>
  DataTable IGetUnifiedSchema.GetSchema()
  {
    return GetSchemaImpl("Tables", null);
  }

  DataTable IGetUnifiedSchema.GetSchema(string collectionName)
  {
    return GetSchemaImpl(collectionName, null);
  }

  DataTable IGetUnifiedSchema.GetSchema(string collectionName, string[]? restrictionValues)
  {
    return GetSchemaImpl(collectionName, restrictionValues);
  }
  #endregion
}
