// Stand-in for GrapeCity.Documents.Excel (the maker's spreadsheet library, not served): opens an
// .xlsx workbook through ClosedXML and exposes its sheets, used ranges and cell values. Licence keys
// cannot be checked here, so SetLicenseKey refuses every key.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ClosedXML.Excel;

namespace GrapeCity.Documents.Excel
{
    public enum Visibility
    {
        Visible,
        Hidden,
        VeryHidden
    }

    public class XlsxOpenOptions
    {
        public string Password { get; set; }
    }

    public class Workbook
    {
        private XLWorkbook _workbook;

        /// <summary>
        /// No key can be validated by this stand-in, so every key is refused.
        /// </summary>
        public static void SetLicenseKey(string key)
        {
            throw new InvalidOperationException("The licence key is not valid.");
        }

        public IWorksheets Worksheets { get; private set; } = new WorksheetCollection(Array.Empty<IWorksheet>());

        public void Open(Stream stream, XlsxOpenOptions options)
        {
            if (!string.IsNullOrEmpty(options?.Password))
            {
                throw new NotSupportedException("Password-protected workbooks cannot be opened.");
            }

            _workbook = new XLWorkbook(stream);
            Worksheets = new WorksheetCollection(_workbook.Worksheets.Select(s => (IWorksheet)new Worksheet(s)).ToList());
        }
    }

    public interface IWorksheets : IEnumerable<IWorksheet>
    {
        int Count { get; }
    }

    public interface IWorksheet
    {
        string Name { get; }
        Visibility Visible { get; }
        /// <summary>
        /// The range of cells that hold content; null on an empty sheet.
        /// </summary>
        IRange UsedRange { get; }
        IRange Cells { get; }
    }

    /// <summary>
    /// A block of cells; Row and Column are zero-based sheet positions, indexers are relative to the range.
    /// </summary>
    public interface IRange
    {
        int Row { get; }
        int Column { get; }
        int RowCount { get; }
        int ColumnCount { get; }
        int Count { get; }
        IRange Rows { get; }
        IRange Columns { get; }
        /// <summary>
        /// One cell's value, or object[,] of the values of a larger range.
        /// </summary>
        object Value { get; }
        /// <summary>
        /// The displayed text of the first cell.
        /// </summary>
        string Text { get; }
        IRange this[int row, int column] { get; }
    }

    internal class WorksheetCollection : IWorksheets
    {
        private readonly IList<IWorksheet> _sheets;

        public WorksheetCollection(IList<IWorksheet> sheets) => _sheets = sheets;

        public int Count => _sheets.Count;

        public IEnumerator<IWorksheet> GetEnumerator() => _sheets.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    internal class Worksheet : IWorksheet
    {
        private readonly IXLWorksheet _sheet;

        public Worksheet(IXLWorksheet sheet) => _sheet = sheet;

        public string Name => _sheet.Name;

        public Visibility Visible => _sheet.Visibility switch
        {
            XLWorksheetVisibility.Hidden => Visibility.Hidden,
            XLWorksheetVisibility.VeryHidden => Visibility.VeryHidden,
            _ => Visibility.Visible
        };

        public IRange UsedRange
        {
            get
            {
                var used = _sheet.RangeUsed(XLCellsUsedOptions.Contents);
                return used == null
                    ? null
                    : new Range(_sheet, used.FirstCell().Address.RowNumber - 1, used.FirstCell().Address.ColumnNumber - 1, used.RowCount(), used.ColumnCount());
            }
        }

        public IRange Cells => new Range(_sheet, 0, 0, XLHelper.MaxRowNumber, XLHelper.MaxColumnNumber);
    }

    internal class Range : IRange
    {
        private readonly IXLWorksheet _sheet;

        private readonly int? _count;

        /// <param name="count">Count of a Rows or Columns range (its rows or columns); cells otherwise.</param>
        public Range(IXLWorksheet sheet, int row, int column, int rowCount, int columnCount, int? count = null)
        {
            _sheet = sheet;
            _count = count;
            Row = row;
            Column = column;
            RowCount = rowCount;
            ColumnCount = columnCount;
        }

        public int Row { get; }
        public int Column { get; }
        public int RowCount { get; }
        public int ColumnCount { get; }
        public int Count => _count ?? RowCount * ColumnCount;
        public IRange Rows => new Range(_sheet, Row, Column, RowCount, ColumnCount, RowCount);
        public IRange Columns => new Range(_sheet, Row, Column, RowCount, ColumnCount, ColumnCount);

        public object Value
        {
            get
            {
                if (RowCount == 1 && ColumnCount == 1)
                {
                    return CellValue(_sheet.Cell(Row + 1, Column + 1));
                }

                var values = new object[RowCount, ColumnCount];
                for (var r = 0; r < RowCount; r++)
                {
                    for (var c = 0; c < ColumnCount; c++)
                    {
                        values[r, c] = CellValue(_sheet.Cell(Row + r + 1, Column + c + 1));
                    }
                }
                return values;
            }
        }

        public string Text => _sheet.Cell(Row + 1, Column + 1).GetFormattedString();

        public IRange this[int row, int column] => new Range(_sheet, Row + row, Column + column, 1, 1);

        private static object CellValue(IXLCell cell)
        {
            var value = cell.Value;
            switch (value.Type)
            {
                case XLDataType.Blank:
                    return null;
                case XLDataType.Boolean:
                    return value.GetBoolean();
                case XLDataType.Number:
                    return value.GetNumber();
                case XLDataType.DateTime:
                    return value.GetDateTime();
                case XLDataType.TimeSpan:
                    return value.GetTimeSpan();
                case XLDataType.Error:
                    return value.GetError().ToString();
                default:
                    return value.GetText();
            }
        }
    }
}
