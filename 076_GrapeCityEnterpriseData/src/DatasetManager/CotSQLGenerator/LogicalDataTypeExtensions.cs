using System;

namespace GrapeCity.Enterprise.Data.DatasetManager.CotSQLGenerator
{
    /// <summary>
    /// Literals that stand for NULL inside generated SQL, one per logical column type; each must be
    /// a value real data does not hold.
    /// </summary>
    public static class LogicalDataTypeExtensions
    {
        /// <summary>
        /// Boolean	2
        /// Text	\f 对应16进制字符码为 0xC
        /// Date	date '-1-1-1'
        /// DateTime	timestamp '-1-1-1'
        /// GUID	\f 对应16进制字符码为 0xC
        /// Number	-1.7976931348623157E+308 对应16进制表达特定double 数值：FF EF FF FF FF FF FF FF
        /// Binary	\f 对应16进制字符码为 0xC
        /// </summary>
        private const string NULL_BOOL = "2";

        /// <summary>
        /// E'' is the escape-string form, so \f reaches SQL as the form-feed character, not as a
        /// backslash and f.
        /// </summary>
        private const string NULL_TEXT = "E'\f'";

        private const string NULL_TIMESTAMP = "timestamp '-1-1-1'";

        private const string NULL_DATE = "date '-1-1-1'";

        /// <summary>
        /// The most negative finite double, written so it parses back to that exact value.
        /// </summary>
        private const string NULL_NUMBER = "-1.7976931348623157e+308";

        public static string GetNullMarkerTextValue(this ColumnLogicalDataType logicalDataType)
        {
            switch (logicalDataType)
            {
                case ColumnLogicalDataType.Boolean:
                    return NULL_BOOL;
                case ColumnLogicalDataType.Date:
                    return NULL_DATE;
                case ColumnLogicalDataType.DateTime:
                    return NULL_TIMESTAMP;
                case ColumnLogicalDataType.Text:
                // Text, GUID and Binary share one marker, so the same literal applies to all three
                // types.
                case ColumnLogicalDataType.GUID:
                case ColumnLogicalDataType.Binary:
                    return NULL_TEXT;
                case ColumnLogicalDataType.Number:
                    return NULL_NUMBER;
                // Any type not listed throws, so a new ColumnLogicalDataType needs its own case
                // here.
                default:
                    throw new InvalidOperationException();
            }
        }
    }
}
