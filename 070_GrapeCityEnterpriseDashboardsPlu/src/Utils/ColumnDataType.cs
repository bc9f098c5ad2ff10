/*
 * Converts a column type from any of four enums (COTEntryColumnType, AttributeViewLogicalDataType,
 * StreamingDatasetColumnType, PushDatasetColumnType) into one of five shared type-name strings.
 * All four overloads follow the same pattern: they start from the String name and replace it only
 * when the input is the enum's Boolean, Date, DateTime or Number member. Any other member,
 * including values added to an enum later, falls through the switch and comes back as String. The
 * overloads share no state beyond the constants below, and none of them throws.
 */
using GrapeCity.Enterprise.AnalysisService.Facade;

namespace GrapeCity.Enterprise.Dashboards.Plugin.Utils
{
    public static class ColumnDataType
    {
        /// <summary>
        /// These five strings are the only values the ToFrontendDataType overloads return, so code
        /// comparing against their results should use these constants.
        /// </summary>
        public const string NUMBER = "Number";
        public const string STRING = "String";
        public const string DATE = "Date";
        public const string DATETIME = "DateTime";
        public const string BOOL = "Boolean";

        /// <summary>
        /// Example: COTEntryColumnType.Number returns "Number", while any member not listed in the
        /// switch keeps the initial "String".
        /// </summary>
        public static string ToFrontendDataType(COTEntryColumnType columnType)
        {
            // String is the fallback, so a member the switch does not list still gets a usable
            // type name instead of an error.
            var result = STRING;
            switch (columnType)
            {
                case COTEntryColumnType.Boolean:
                    result = BOOL;
                    break;
                case COTEntryColumnType.Date:
                    result = DATE;
                    break;
                case COTEntryColumnType.Number:
                    result = NUMBER;
                    break;
                case COTEntryColumnType.DateTime:
                    result = DATETIME;
                    break;
            }
            return result;
        }

        public static string ToFrontendDataType(AttributeViewLogicalDataType columnType)
        {
            var result = STRING;
            switch (columnType)
            {
                case AttributeViewLogicalDataType.Boolean:
                    result = BOOL;
                    break;
                case AttributeViewLogicalDataType.Date:
                    result = DATE;
                    break;
                case AttributeViewLogicalDataType.DateTime:
                    result = DATETIME;
                    break;
                // Only Number maps to Number here; every other logical type falls back to String.
                case AttributeViewLogicalDataType.Number:
                    result = NUMBER;
                    break;
            }
            return result;
        }

        /// <summary>
        /// Same mapping as the other overloads, applied to streaming dataset columns.
        /// </summary>
        public static string ToFrontendDataType(StreamingDatasetColumnType columnType)
        {
            var result = STRING;
            switch (columnType)
            {
                case StreamingDatasetColumnType.Boolean:
                    result = BOOL;
                    break;
                case StreamingDatasetColumnType.Date:
                    result = DATE;
                    break;
                case StreamingDatasetColumnType.DateTime:
                    result = DATETIME;
                    break;
                case StreamingDatasetColumnType.Number:
                    result = NUMBER;
                    break;
            }
            return result;
        }

        /// <summary>
        /// Same mapping again, for push dataset columns; the result for unlisted members is also
        /// String.
        /// </summary>
        public static string ToFrontendDataType(PushDatasetColumnType columnType)
        {
            var result = STRING;
            switch (columnType)
            {
                case PushDatasetColumnType.Boolean:
                    result = BOOL;
                    break;
                case PushDatasetColumnType.Date:
                    result = DATE;
                    break;
                case PushDatasetColumnType.DateTime:
                    result = DATETIME;
                    break;
                case PushDatasetColumnType.Number:
                    result = NUMBER;
                    break;
            }
            return result;
        }
    }
}
