using System;
using System.Linq;
using System.Text;
using GrapeCity.Enterprise.CotManager.Abstractions;
using GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor;

namespace Grapecity.Enterprise.CotWorker.Services
{
    /// <summary>
    /// Builds per-column delegates that turn a raw source value into the value stored for its
    /// logical column type. Each converter maps null and DBNull to DBNull; only plain string
    /// sources also map "n/a" and "N/A" to DBNull.
    /// </summary>
    static class CotDataTypeConversion
    {
        /// <summary>
        /// Boxed DBNull value.
        /// </summary>
        static readonly object _DBNullBoxed = DBNull.Value;

        /// <summary>
        /// 判断对象是否为null或DBNull
        /// </summary>
        /// <returns>true or false</returns>
        static bool IsNull(object o) { return o == null || o == DBNull.Value; }

        /// <summary>
        /// 将datatime对象统一成utc时间
        /// </summary>
        static object UnifyTimeZone(DateTime dt)
        {
            // An Unspecified kind is returned untouched, because ConvertTimeToUtc would treat it
            // as local time and shift it. Local and Utc values are converted, so a Utc value comes
            // back unchanged.
            if (dt.Kind == DateTimeKind.Unspecified) { return dt; }
            return TimeZoneInfo.ConvertTimeToUtc(dt);
        }

        /// <summary>
        /// Get object converter of various target system type.
        /// </summary>
        /// <param name="target">Target system type.</param>
        /// <returns>Conversion delegate.</returns>
        public static Func<object, object> GetDefaultConverter(Type target)
        {
            // Fallback for source types with no dedicated branch. Convert.ChangeType throws
            // InvalidCastException when the type has no IConvertible path to the target, and
            // conversions use the current culture.
            return o => IsNull(o) ? _DBNullBoxed : Convert.ChangeType(o, target);
        }

        /// <summary>
        /// Get a structure contains conversion delegation and meta info.
        /// </summary>
        public class ConversionInfo
        {
            /// <summary>
            /// Stands for the converter. 
            /// </summary>
            public Func<object, object> Converter;

            /// <summary>
            /// Converted type.
            /// </summary>
            public Type ConvertedType;

            /// <summary>
            /// Converted logical data type.
            /// </summary>
            public CotColumnLogicalDataType LogicalDataType;
        }

        /// <summary>
        /// Check whether it is string type.
        /// </summary>
        /// <param name="origin">System type.</param>
        /// <returns>Returns True if it is. Otherwise False.</returns>
        static bool IsStringType(Type origin)
        {
            return DataTypeHelper.StringTypes.Contains(origin);
        }

        /// <summary>
        /// Check whether it is DateTime.
        /// </summary>
        /// <param name="origin">System type.</param>
        /// <returns>Returns True if it is date time type. Otherwise False.</returns>
        static bool IsDateTimeType(Type origin)
        {
            return DataTypeHelper.DateTimeTypes.Contains(origin);
        }

        /// <summary>
        /// Make conversion info from a system type to a logical data type.
        /// </summary>
        /// <param name="origin">System types.</param>
        /// <param name="clientDataType">Logical type to convert to.</param>
        /// <returns>Conversion info.</returns>
        public static ConversionInfo MakeValueConverter(Type origin, string clientDataType)
        {
            if (string.IsNullOrEmpty(clientDataType))
                throw new InvalidOperationException("LogicalDataType unassigned.");
            // ToLower makes the name match without regard to case, so "DateTime" and "DATETIME"
            // both select the date-time converter. An empty or null name throws before this point,
            // and names not listed throw too.
            switch (clientDataType.ToLower())
            {
                case "guid": return MakeGuidConverter(origin);
                case "string": return MakeTextConverter(origin);
                case "number": return MakeNumberConverter(origin);
                case "date": return MakeDateConverter(origin);
                case "datetime": return MakeDateTimeConverter(origin);
                case "boolean": return MakeBooleanConverter(origin);
                case "binary": return MakeBase64Converter(origin);
                default: throw new InvalidOperationException("LogicalDataType not supported");
            }
        }

        /// <summary>
        /// Make converter to convert opotential system type to a logical boolean type.
        /// </summary>
        /// <param name="origin">System type.</param>
        /// <returns>Conversion info.</returns>
        /// <remarks>
        /// Based on current implementation. DataTable does not support conversion between boolean and other types.
        /// </remarks>
        static ConversionInfo MakeBooleanConverter(Type origin)
        {
            var converter = new ConversionInfo
            {
                ConvertedType = typeof(bool),
                LogicalDataType = CotColumnLogicalDataType.Boolean
            };
            // The cast is an unboxing, so a boxed value of any type other than bool throws
            // InvalidCastException.
            if (origin == typeof(bool)) converter.Converter = o => IsNull(o) ? _DBNullBoxed : (bool)o;
            else if (origin == typeof(string))
                converter.Converter = o => IsNull(o) || o.Equals("n/a") || o.Equals("N/A") ? _DBNullBoxed : bool.Parse((string)o);
            else if (origin == typeof(char[]))
                converter.Converter = o => IsNull(o) ? _DBNullBoxed : bool.Parse(new string((char[])o));
            else converter.Converter = GetDefaultConverter(typeof(bool));
            return converter;
        }

        /// <summary>
        /// Make converter to convert opotential system type to a logical binary type (where base64 serving as transportation).
        /// </summary>
        /// <param name="origin">System type.</param>
        /// <returns>Conversion info.</returns>
        static ConversionInfo MakeBase64Converter(Type origin)
        {
            var converter = new ConversionInfo
            {
                ConvertedType = typeof(string),
                LogicalDataType = CotColumnLogicalDataType.Binary
            };
            // The binary column is stored as a string; ConvertedType above is string, not byte[].
            if (origin == typeof(byte[]))
                converter.Converter = o =>
                {
                    if (IsNull(o)) return _DBNullBoxed;
                    else
                        return Convert.ToBase64String((byte[])o);
                };
            else converter.Converter = o =>
            {
                // Non-binary input is turned into its string form and UTF-8 encoded first, so the
                // text "AB" becomes "QUI=".
                if (IsNull(o)) return _DBNullBoxed;
                else
                    return Convert.ToBase64String(Encoding.UTF8.GetBytes(o.ToString()));
            };
            return converter;
        }

        /// <summary>
        /// Make converter to convert opotential system type to a logical date time type.
        /// </summary>
        /// <param name="origin">System type.</param>
        /// <returns>Conversion info.</returns>
        static ConversionInfo MakeDateTimeConverter(Type origin)
        {
            var converter = new ConversionInfo
            {
                ConvertedType = typeof(DateTime),
                LogicalDataType = CotColumnLogicalDataType.DateTime
            };
            if (IsStringType(origin))
            {
                if (origin == typeof(string))
                    converter.Converter = o => IsNull(o) || o.Equals("n/a") || o.Equals("N/A") ? _DBNullBoxed : DateTime.Parse((string)o);
                else if (origin == typeof(char[]))
                    converter.Converter = o => IsNull(o) ? _DBNullBoxed : DateTime.Parse(new string((char[])o));
            }
            else if (IsDateTimeType(origin))
            {
                // If the type is in DateTimeTypes but is neither DateTime nor DateTimeOffset, no
                // branch sets Converter and it stays null; the same holds for the other nested
                // type checks in this class.
                if (origin == typeof(DateTime))
                    converter.Converter = o => IsNull(o) ? _DBNullBoxed : (DateTime)o;
                else if (origin == typeof(DateTimeOffset))
                    converter.Converter = o => IsNull(o) ? _DBNullBoxed : ((DateTimeOffset)o).UtcDateTime;
            }
            else converter.Converter = GetDefaultConverter(typeof(DateTime));
            return converter;
        }

        /// <summary>
        /// Make converter to convert opotential system type to a logical date type.
        /// </summary>
        /// <param name="origin">System type.</param>
        /// <returns>Conversion info.</returns>
        static ConversionInfo MakeDateConverter(Type origin)
        {
            var converter = new ConversionInfo
            {
                ConvertedType = typeof(DateTime),
                LogicalDataType = CotColumnLogicalDataType.Date
            };
            if (IsDateTimeType(origin))
            {
                // Only the date part is kept; 2021-03-04 17:30 becomes 2021-03-04 00:00 with the
                // same Kind.
                if (origin == typeof(DateTime))
                    converter.Converter = o => IsNull(o) ? _DBNullBoxed : ((DateTime)o).Date;
                else if (origin == typeof(DateTimeOffset))
                    converter.Converter = o => IsNull(o) ? _DBNullBoxed : ((DateTimeOffset)o).DateTime.Date;
            }
            else if (IsStringType(origin))
            {
                // String input is parsed in full and the time of day is then stripped, like the
                // DateTime and DateTimeOffset branches; "2021-03-04 17:30" becomes 2021-03-04 00:00.
                if (origin == typeof(string))
                    converter.Converter = o => IsNull(o) || o.Equals("n/a") || o.Equals("N/A") ? _DBNullBoxed : DateTime.Parse((string)o).Date;
                else if (origin == typeof(char[]))
                    converter.Converter = o => IsNull(o) ? _DBNullBoxed : DateTime.Parse(new string((char[])o)).Date;
            }
            else converter.Converter = GetDefaultConverter(typeof(DateTime));
            return converter;
        }

        /// <summary>
        /// Make converter to convert opotential system type to a logical number type.
        /// </summary>
        /// <param name="origin">System type.</param>
        /// <returns>Conversion info.</returns>
        static ConversionInfo MakeNumberConverter(Type origin)
        {
            // Numbers are tagged as General rather than a dedicated number type.
            var converter = new ConversionInfo
            {
                ConvertedType = typeof(double),
                LogicalDataType = CotColumnLogicalDataType.General
            };
            // Every numeric source type is widened to double, so integers above 2^53 can lose
            // precision; 9007199254740993 becomes 9007199254740992.
            if (DataTypeHelper.IsNumericType(origin)) converter.Converter = o =>
                IsNull(o) ? _DBNullBoxed : Convert.ToDouble(o);
            else if (IsStringType(origin))
            {
                if (origin == typeof(string))
                    converter.Converter = o => IsNull(o) || o.Equals("n/a") || o.Equals("N/A") ? _DBNullBoxed : double.Parse((string)o);
                else if (origin == typeof(char[]))
                    converter.Converter = o => IsNull(o) ? _DBNullBoxed : double.Parse((char[])o);
            }
            else converter.Converter = GetDefaultConverter(typeof(double));
            return converter;
        }

        /// <summary>
        /// Make converter to convert opotential system type to a logical string type.
        /// </summary>
        /// <param name="origin">System type.</param>
        /// <returns>Conversion info.</returns>
        static ConversionInfo MakeTextConverter(Type origin)
        {
            var converter = new ConversionInfo
            {
                ConvertedType = typeof(string),
                LogicalDataType = CotColumnLogicalDataType.Text
            };
            if (DataTypeHelper.IsNumericType(origin)) 
                converter.Converter = o=> IsNull(o) ? _DBNullBoxed : o.ToString();
            else if (IsDateTimeType(origin))
            {
                // Offsets are reduced to UTC before formatting, so 10:00 +02:00 becomes the text
                // of 08:00 UTC, in line with what UnifyTimeZone does for DateTime.
                if (origin == typeof(DateTimeOffset)) 
                    converter.Converter = o => IsNull(o) ? _DBNullBoxed : ((DateTimeOffset)o).UtcDateTime.ToString();
                else if (origin == typeof(DateTime)) 
                    converter.Converter = o => IsNull(o) ? _DBNullBoxed :  UnifyTimeZone((DateTime)o).ToString();
            }
            else if (IsStringType(origin))
            {
                if (origin == typeof(char[])) 
                    converter.Converter = o => IsNull(o) ? _DBNullBoxed : new string((char[])o);
                else if (origin == typeof(string)) 
                    converter.Converter = o => IsNull(o) ? _DBNullBoxed : o;
            }
            else if(origin == typeof(Guid))
            {
                converter.Converter = o => IsNull(o) ? _DBNullBoxed : ((Guid)o).ToString();
            }
            else  converter.Converter = GetDefaultConverter(typeof(string));
            return converter;
        }


        /// <summary>
        /// Make converter to convert opotential system type to a logical Guid type.
        /// </summary>
        /// <param name="origin">System type.</param>
        /// <returns>Conversion info.</returns>
        static ConversionInfo MakeGuidConverter(Type origin)
        {
            var converter = new ConversionInfo
            {
                ConvertedType = typeof(string),
                LogicalDataType = CotColumnLogicalDataType.Guid
            };
            if (DataTypeHelper.IsNumericType(origin))
                converter.Converter = o => IsNull(o) ? _DBNullBoxed : o.ToString();
            else if (IsDateTimeType(origin))
            {
                if (origin == typeof(DateTimeOffset))
                    converter.Converter = o => IsNull(o) ? _DBNullBoxed : ((DateTimeOffset)o).UtcDateTime.ToString();
                else if (origin == typeof(DateTime))
                    converter.Converter = o => IsNull(o) ? _DBNullBoxed : UnifyTimeZone((DateTime)o).ToString();
            }
            else if (IsStringType(origin))
            {
                if (origin == typeof(char[]))
                    converter.Converter = o =>
                    {
                        if (IsNull(o)) { return _DBNullBoxed; }
                        // A char[] longer than 36 characters is rejected before reaching the
                        // table; 36 is the length of the hyphenated Guid text form. Shorter values
                        // pass through unparsed, so any text up to 36 characters is accepted as an
                        // identifier.
                        if (((char[])o).Length > 36) { throw new FormatException("Value " + new string((char[])o) + " is too long to be converted to a Guid."); }
                        return new string((char[])o);
                    };
                else if (origin == typeof(string))
                {
                    converter.Converter = o =>
                    {
                        if (IsNull(o) || o.Equals("n/a") || o.Equals("N/A")) { return _DBNullBoxed; }
                        // Same 36-character limit as the char[] branch; "n/a" and "N/A" were
                        // already mapped to DBNull above, and other casings such as "N/a" reach
                        // this check as ordinary text.
                        if (((string)o).Length > 36) { throw new FormatException($"Value {o} is too long to be converted to a Guid."); }
                        return o;
                    };
                }
            }
            else if (origin == typeof(Guid))
            {
                converter.Converter = o => IsNull(o) ? _DBNullBoxed : ((Guid)o).ToString();
            }
            else converter.Converter = GetDefaultConverter(typeof(string));
            return converter;
        }
    }
}
