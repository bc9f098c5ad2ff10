/*
 * Turns an Excel workbook into FileDataTable objects, one for each visible worksheet (hidden ones
 * too if allowed) that has a used range. LoadExcelData opens the stream and
 * LoadExcelFileDataTables names the columns and reads only a leading sample of rows, which
 * PrepareRowData yields lazily from the used-range value array. ExcelOptionModel carries the
 * per-connection choices that drive both steps.
 */
using System.Collections.Generic;
using System.IO;
using GrapeCity.Data.DataSource.Common.Abstraction.Exceptions;
using GrapeCity.Documents.Excel;
using GrapeCity.Enterprise.Data.DataSource.AdoBase.FileDataSource;

namespace GrapeCity.Enterprise.Data.DataSource.Excel
{
  internal class GcExcelHelper
  {
    /// <summary>
    /// Number of data rows read up front per sheet when no other policy is given.
    /// </summary>
    internal const int DefaultSchemaInferPolicy = 3;

    internal class ExcelOptionModel
    {
      public int SchemaInferPolicy { get; set; } = DefaultSchemaInferPolicy;
      public bool AllowHiddenSheets { get; set; }
      public bool AllowDBNull { get; set; }
      public bool AutoColumnName { get; set; }
      public string Password { get; set; }
    }

    internal static List<FileDataTable> LoadExcelFileDataTables(Workbook workbook, ExcelOptionModel excelOptionModel)
    {
      var tables = new List<FileDataTable>();
      foreach (var sheet in workbook.Worksheets)
      {
        if (sheet.Visible != Visibility.Visible && !excelOptionModel.AllowHiddenSheets)
          continue;
        if (sheet.UsedRange == null)
          continue;
        var name = sheet.Name.Trim();
        // A multi-cell range gives a two-dimensional array, but a single cell gives its bare
        // value, so that value is wrapped in a 1x1 array and the code below handles both alike.
        var valueArray = sheet.UsedRange.Value as object[,];
        if (valueArray == null)
        {
          valueArray = new object[1, 1];
          valueArray.SetValue(sheet.UsedRange.Value, 0, 0);
        }
        var valueCountPerRow = valueArray.GetLength(0);
        var usedRangeColCount = valueArray.GetLength(1);
        var usedRangeColIndex = sheet.UsedRange.Column;
        var heders = 0;
        var columnNames = new string[usedRangeColCount];
        var index = 1;
        for (var i = 0; i < usedRangeColCount; i++)
        {
          if (excelOptionModel.AutoColumnName)
          {
            // Header texts come from the first row, and only a null cell gets a generated name, so
            // headers "Id", null, null become "Id", "Column1", "Column2". Line breaks are stripped
            // from every name.
            var item = valueArray.GetValue(0, i)?.ToString().Trim();
            columnNames[i] =(item ?? $"Column{index++}").Replace("\n", "").Replace("\r", "");
          }
          else
          {
            columnNames[i] = GetColumnName(usedRangeColIndex + i);
          }
        }
        bool finish;
        // Despite its name, valueCountPerRow is the used-range row count and becomes the exclusive
        // end row for PrepareRowData. A policy of zero or less reads every row; otherwise at most
        // that many data rows follow the header. For example, policy 3 with a header and 10 used
        // rows sets the end to 4, reads rows 1 to 3 and leaves Finished false, while 3 used rows
        // read rows 1 to 2 and count as finished.
        if (excelOptionModel.SchemaInferPolicy <= 0)
        {
          finish = true;
          heders = excelOptionModel.AutoColumnName ? 1 : 0;
        }
        else
        {
          heders = excelOptionModel.AutoColumnName ? 1 : 0;
          if (valueCountPerRow == excelOptionModel.SchemaInferPolicy + heders)
          {
            finish = true;
          }
          else
          {
            if (valueCountPerRow < excelOptionModel.SchemaInferPolicy + heders)
            {
              finish = true;
            }
            else
            {
              finish = false;
              valueCountPerRow = excelOptionModel.SchemaInferPolicy + heders;
            }
          }
        }
        var rows = PrepareRowData(sheet, sheet.UsedRange.Row, sheet.UsedRange.Column, valueArray, heders, valueCountPerRow, 0, usedRangeColCount);
        var temp =new FileDataTable(name, columnNames, rows, excelOptionModel.AllowDBNull);
        temp.Finished = finish;
        tables.Add(temp);
      }
      return tables;
    }

    internal static Workbook LoadExcelData(Stream responseStream, string password)
    {
      var workbook = new Workbook();
      try
      {
        XlsxOpenOptions options = new XlsxOpenOptions { Password = password };
        workbook.Open(responseStream, options);
      }
      catch (System.Exception ex)
      {
        throw new GcException(GcErrorCode.FormatException, ex);
      }
      return workbook;
    }

    /// <summary>
    /// Treats number as zero-based: 0 gives A, 25 gives Z and 26 gives AA, because after each
    /// letter the remaining quotient is decremented.
    /// </summary>
    internal static string GetColumnName(int number)
    {
      var sb = new System.Text.StringBuilder();
      int temp = 0;
      while (true)
      {
        temp = number % 26;
        sb.Insert(0, (char)('A' + temp));
        number /= 26;
        if (number == 0) break;
        number--;
      }
      return sb.ToString();
    }

    /// <summary>
    /// prepare row data from the used range values
    /// </summary>
    internal static IEnumerable<object[]> PrepareRowData(IWorksheet sheet, int usedRangeRowIndex, int usedRangeColIndex, object[,] usedRangeValues, int startRow, int rowCount, int startCol, int colCount)
    {
      for (var i = startRow; i < rowCount; i++)
      {
        var rowResult = new object[colCount];
        for (var j = startCol; j < colCount; j++)
        {
          rowResult[j] = usedRangeValues.GetValue(i, j);
          // TimeSpan values are replaced by the cell's displayed text, read at the used-range
          // origin plus the array offset.
          if (rowResult[j] is System.TimeSpan)
          {
            rowResult[j] = sheet.Cells[i + usedRangeRowIndex, j + usedRangeColIndex].Text;
          }
        }
        yield return rowResult;
      }
    }
  }
}
