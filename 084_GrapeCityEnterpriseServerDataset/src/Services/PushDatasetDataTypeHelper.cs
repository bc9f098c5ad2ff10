using System;
using System.Globalization;

namespace Grapecity.Enterprise.Server.Dataset.Services
{
    /// <summary>
    /// Column types of push datasets ("Number", "String", "Date", "DateTime", "Boolean") in the
    /// analysis database: the column type a table is created with, and a value written as a SQL
    /// literal of that type. Boolean columns are tinyint, as the boolean column writer stores one
    /// byte with 0x80 for null.
    /// </summary>
    internal static class PushDatasetDataTypeHelper
    {
        public static string LogicalDataTypeToMonetDataType(string dataType)
        {
            switch (dataType)
            {
                case "Number":
                    return "double";
                case "String":
                    return "clob";
                case "DateTime":
                    return "timestamp";
                case "Date":
                    return "date";
                case "Boolean":
                    return "tinyint";
                default:
                    throw new NotSupportedException(dataType + " is not supported.");
            }
        }

        /// <summary>
        /// Null stays null, so the caller can test for it.
        /// </summary>
        public static object ConvertValue(object value, string dataType)
        {
            if (value == null)
            {
                return null;
            }
            var text = Convert.ToString(value, CultureInfo.InvariantCulture);
            switch (dataType)
            {
                case "Number":
                    return Convert.ToDouble(text, CultureInfo.InvariantCulture).ToString("R", CultureInfo.InvariantCulture);
                case "Boolean":
                    return Convert.ToBoolean(text, CultureInfo.InvariantCulture) ? "1" : "0";
                case "Date":
                    return $"date '{DateTime.Parse(text, CultureInfo.InvariantCulture):yyyy-MM-dd}'";
                case "DateTime":
                    return $"timestamp '{DateTime.Parse(text, CultureInfo.InvariantCulture):yyyy-MM-dd HH:mm:ss.fff}'";
                case "String":
                    return "'" + text.Replace("'", "''") + "'";
                default:
                    throw new NotSupportedException(dataType + " is not supported.");
            }
        }
    }
}
