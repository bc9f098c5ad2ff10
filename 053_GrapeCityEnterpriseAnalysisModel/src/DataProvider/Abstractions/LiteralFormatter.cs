namespace GrapeCity.Enterprise.Analysis.Modeling.Query.DataProvider.Abstractions
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Globalization;
    using GrapeCity.Enterprise.Analysis.Modeling.Query.Data.Abstractions;

    /// <summary>
    /// Turns values into SQL literal text. Derived dialects override the protected Format* methods.
    /// </summary>
    public class LiteralFormatter
    {
        /// <summary>
        /// One element for a scalar value, or one per item for a collection.
        /// </summary>
        public string[] Format(DataType dataType, object value)
        {
            var values = new List<string>();
            foreach (var v in Enumerate(dataType, value))
            {
                values.Add(v);
            }
            return values.ToArray();
        }

        private IEnumerable<string> Enumerate(DataType dataType, object value)
        {
            var enumerable = value as IEnumerable;
            if ((enumerable == null) || (value is string) || (value is byte[]))
            {
                yield return FormatValue(dataType, value);
            }
            else
            {
                foreach (var v in enumerable)
                {
                    yield return FormatValue(dataType, v);
                }
            }
        }

        private string FormatValue(DataType dataType, object value)
        {
            if (value == null || value is DBNull || dataType == DataType.Unknown)
            {
                return "NULL";
            }

            switch (dataType)
            {
                case DataType.DateTime:
                case DataType.Date:
                case DataType.Time:
                    return FormatDateTime(value is DateTime dt ? dt : Convert.ToDateTime(value, CultureInfo.InvariantCulture));

                case DataType.Float:
                    return FormatFloat(value);

                case DataType.Boolean:
                    return FormatBoolean(value);

                case DataType.String:
                case DataType.JSON:
                case DataType.Guid:
                    return FormatString(Convert.ToString(value, CultureInfo.InvariantCulture));

                case DataType.Binary:
                    return FormatBinary((byte[])value);

                case DataType.Integer:
                    return FormatInteger(value);

                case DataType.Decimal:
                    return FormatDecimal(value);

                case DataType.Any:
                case DataType.EntityKey:
                    return Convert.ToString(value, CultureInfo.InvariantCulture);

                default:
                    throw new ArgumentOutOfRangeException(nameof(dataType));
            }
        }

        protected virtual string FormatDateTime(DateTime value)
        {
            var format = value.Millisecond == 0 ? "yyyy-MM-dd HH:mm:ss" : "yyyy-MM-dd HH:mm:ss.fff";
            return string.Format("'{0}'", value.ToString(format, CultureInfo.InvariantCulture));
        }

        protected virtual string FormatString(string value)
        {
            return string.Format("N'{0}'", value.Replace("'", "''"));
        }

        protected virtual string FormatBinary(byte[] value)
        {
            return "0x" + BitConverter.ToString(value).Replace("-", string.Empty);
        }

        protected virtual string FormatFloat(object value)
        {
            if (value is float || value is double) return ((IFormattable)value).ToString("R", CultureInfo.InvariantCulture);
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        protected virtual string TrueConstant => "1";

        protected virtual string FalseConstant => "0";

        protected virtual string FormatBoolean(object value)
        {
            return Convert.ToBoolean(value, CultureInfo.InvariantCulture) ? TrueConstant : FalseConstant;
        }

        protected virtual string FormatDecimal(object value)
        {
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        protected virtual string FormatInteger(object value)
        {
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }
    }
}
