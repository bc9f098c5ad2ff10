/*
 * Gives the SQL literal that stands for a null in each logical column type, matching the
 * default-null bytes the column writers emit. These are 2 for booleans, the year -1 marker for
 * dates, double.MinValue for numbers, and an empty string for text, Base64 and Guid.
 */
using System;
using GrapeCity.Enterprise.CotManager.Abstractions;

namespace GrapeCity.Enterprise.CotManager
{
    public static class LogicalDataTypeExtensions
    {
        private const string NULL_BOOL = "2";
        private const string NULL_TEXT = "''";
        private const string NULL_DATE = "timestamp '-1-1-1'";
        private const string NULL_NUMBER = "-1.7976931348623157e+308";

        public static string GetNullMarkerTextValue(this CotColumnLogicalDataType logicalDataType)
        {
            // Any enum value not listed here throws InvalidOperationException.
            return logicalDataType switch
            {
                CotColumnLogicalDataType.Boolean => NULL_BOOL,
                CotColumnLogicalDataType.DateTime => NULL_DATE,
                CotColumnLogicalDataType.Date => NULL_DATE,
                CotColumnLogicalDataType.Text => NULL_TEXT,
                CotColumnLogicalDataType.Number => NULL_NUMBER,
                CotColumnLogicalDataType.Base64 => NULL_TEXT,
                CotColumnLogicalDataType.Guid => NULL_TEXT,
                _ => throw new InvalidOperationException()
            };
        }        
    }
}
