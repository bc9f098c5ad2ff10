/*
 * Command for the Excel provider, built on FileDataSourceCommand. It keys cached results by the
 * queried table name and rejects non-query execution. When the base asks for fully loaded tables,
 * it reads the rows left out of the initial sample straight from the connection's workbook, or
 * returns the connection's user-schema tables instead.
 */
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using GrapeCity.Data.DataSource.Common.Abstraction.Exceptions;
using GrapeCity.Enterprise.Data.DataSource.AdoBase.FileDataSource;
using GrapeCity.Enterprise.Data.DataSource.Common.Expression;
using GrapeCity.Enterprise.Data.DataSource.Common.Statement;

#nullable enable
namespace GrapeCity.Enterprise.Data.DataSource.Excel.Internal
{
  /// <summary>
  /// Base DbCommand for Excel data source
  /// </summary>
  public class ExcelCommandImpl : FileDataSourceCommand<ExcelCommandImpl>
  {
    private ExcelConnectionImpl? _connection;

    /// <inheritdoc />
    protected override string Key
    {
      get
      {
        // Assumes the statement is a SELECT over a plain table name; anything else makes the
        // null-forgiving accesses throw.
        var tableName = (_commandStatement as SelectStatement)!.TableOrSubquery as QualifiedTableName;
        return base.Key + ";TableName:" + tableName!.Name;
      }
    }

    /// <inheritdoc />
    public ExcelCommandImpl() { }

    /// <inheritdoc />
    public ExcelCommandImpl(ExcelConnectionImpl connection)
    {
      _connection = connection;
    }

    /// <inheritdoc />
    protected override DbConnection DbConnection
    {
      get
      {
        return _connection!;
      }
      set
      {
        // A connection of any other type is stored as null.
        _connection = value as ExcelConnectionImpl;
      }
    }

    /// <inheritdoc />
    protected override int ExecuteNonQueryCore()
    {
      throw new GcException(GcErrorCode.NotImplementedMethod);
    }

    /// <inheritdoc />
    public override void Prepare()
    {
      // not supported
    }

    /// <inheritdoc />
    protected override List<FileDataTable> GetFullyLoadedFileDataTables(List<FileDataTable> fileDataTablesInitByOpen)
    {
      if (_connection!.UserSchema != null) return _connection.GetFileDataTablesWithSchema();
      foreach (var table in fileDataTablesInitByOpen)
      {
        var sheet = _connection.Workbook!.Worksheets.First(sh => sh.Name == table.TableName);
        var loadedDataCount = table.Rows.Count();
        // The header row, when there is one, is not among the loaded rows, so reading resumes after
        // it and the loaded rows.
        var headerRowCount = _connection.ExcelOptionModel.AutoColumnName ? 1 : 0;
        // Example: a used range that starts at row 0 with 10 rows, a header and 3 loaded rows
        // resumes at row 4 and reads 6 more rows.
        var loadedDataInitRow = sheet.UsedRange.Row + headerRowCount + loadedDataCount;
        var dataRowCount = sheet.UsedRange.Rows.Count - headerRowCount - loadedDataCount;
        var excelColCount = sheet.UsedRange.Columns.Count;
        var excelColBegin = sheet.UsedRange.Column;
        var list = new List<object[]>();
        for (var i = loadedDataInitRow; i < loadedDataInitRow + dataRowCount; i++)
        {
          var temp = new object[excelColCount];
          // Cells are read one at a time across the full used-range width and stored from index 0.
          for (var j = excelColBegin; j < excelColBegin + excelColCount; j++)
          {
            temp[j - excelColBegin] = sheet.Cells[i, j].Value;
          }

          list.Add(temp);
        }

        table.AppendRowsWithoutTypeInference(list);
      }

      // Every table is marked finished only after all of them have had their rows appended.
      fileDataTablesInitByOpen.ForEach(t => t.Finished = true);
      Logger?.Debug("Excel file data loaded completely.");

      return fileDataTablesInitByOpen;
    }
  }
}
