/*
 * Maps a column's logical type to the SQL literal text that stands in for null values of that
 * type.
 */
#nullable enable
namespace Grapecity.Enterprise.Server.Dataset.Analyzer.Shared
{
    using GrapeCity.Enterprise.AnalysisService.Facade;

    internal static class LogicalDataTypeExtensions
    {
        private const string NULL_BOOL = "2";
        private const string NULL_TEXT = "''";
        private const string NULL_DATE = "timestamp '-1-1-1'";
        private const string NULL_NUMBER = "-1.7976931348623157e+308";

        public static string GetNullMarkerTextValue(this COTEntryColumnType logicalDataType)
        {
            // Date and DateTime share one marker. Any type not listed throws
            // InvalidOperationException with no message.
            switch (logicalDataType)
            {
                case COTEntryColumnType.Boolean:
                    return NULL_BOOL;
                case COTEntryColumnType.Date:
                case COTEntryColumnType.DateTime:
                    return NULL_DATE;
                case COTEntryColumnType.Text:
                    return NULL_TEXT;
                case COTEntryColumnType.Number:
                    return NULL_NUMBER;
                default:
                    throw new InvalidOperationException();
            }
        }
    }
}
