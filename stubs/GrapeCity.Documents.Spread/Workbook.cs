// Stand-in for the spreadsheet library GrapeCity.Documents.Spread (not served by NuGet): only the
// members the identity service's user import/export calls, handed on to ClosedXML. Row and column
// indexes are 0-based, relative to the sheet (Range) or to the used range (GetUsedRange).
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ClosedXML.Excel;

namespace GrapeCity.Documents.Spread
{
    public enum Visibility
    {
        Visible,
        Hidden,
        VeryHidden
    }

    public enum UsedRangeType
    {
        Data
    }

    /// <summary>Takes the library's own licence key. The stand-in cannot check one, so the key is neither
    /// accepted nor kept and unlocks nothing: the stand-in has no licensed mode.</summary>
    public static class LicenseManager
    {
        public static void SetLicense(string key)
        {
        }
    }

    /// <summary>A workbook; a new one holds one empty sheet.</summary>
    public class Workbook
    {
        private XLWorkbook _workbook;

        public Workbook()
        {
            _workbook = new XLWorkbook();
            _workbook.AddWorksheet("Sheet1");
        }

        public IList<IWorksheet> Worksheets => _workbook.Worksheets.Select(w => (IWorksheet)new Worksheet(w)).ToList();

        public void Open(Stream stream)
        {
            _workbook.Dispose();
            _workbook = new XLWorkbook(stream);
        }

        public void Save(Stream stream)
        {
            _workbook.SaveAs(stream);
        }
    }

    public interface IWorksheet
    {
        Visibility Visible { get; }

        /// <summary>The whole sheet, indexed from its first cell.</summary>
        IRange Range { get; }

        /// <summary>The block from the first to the last cell holding data; empty when none does.</summary>
        IRange GetUsedRange(UsedRangeType type);
    }

    public interface IRange
    {
        IRange this[int row, int column] { get; }

        object Value { get; set; }

        IRows Rows { get; }

        void AddComment(string text);
    }

    public interface IRows
    {
        int Count { get; }
    }

    internal class Worksheet : IWorksheet
    {
        private readonly IXLWorksheet _sheet;

        public Worksheet(IXLWorksheet sheet)
        {
            _sheet = sheet;
        }

        public Visibility Visible => _sheet.Visibility switch
        {
            XLWorksheetVisibility.Hidden => Visibility.Hidden,
            XLWorksheetVisibility.VeryHidden => Visibility.VeryHidden,
            _ => Visibility.Visible
        };

        public IRange Range => new Range(_sheet, 1, 1, _sheet.LastRowUsed()?.RowNumber() ?? 0);

        public IRange GetUsedRange(UsedRangeType type)
        {
            var used = _sheet.RangeUsed();
            return used == null
                ? new Range(_sheet, 1, 1, 0)
                : new Range(_sheet, used.FirstRow().RowNumber(), used.FirstColumn().ColumnNumber(), used.RowCount());
        }
    }

    internal class Range : IRange, IRows
    {
        private readonly IXLWorksheet _sheet;
        private readonly int _firstRow;
        private readonly int _firstColumn;
        private readonly int _rowCount;

        public Range(IXLWorksheet sheet, int firstRow, int firstColumn, int rowCount)
        {
            _sheet = sheet;
            _firstRow = firstRow;
            _firstColumn = firstColumn;
            _rowCount = rowCount;
        }

        public IRange this[int row, int column] => new Range(_sheet, _firstRow + row, _firstColumn + column, 1);

        private IXLCell Cell => _sheet.Cell(_firstRow, _firstColumn);

        public object Value
        {
            get => Cell.IsEmpty() ? null : Cell.Value.ToString();
            set => Cell.Value = value == null ? Blank.Value : XLCellValue.FromObject(value);
        }

        public IRows Rows => this;

        public int Count => _rowCount;

        public void AddComment(string text)
        {
            Cell.CreateComment().AddText(text);
        }
    }
}
