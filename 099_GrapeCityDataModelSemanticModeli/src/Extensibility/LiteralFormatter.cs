/*
 * Turns a single value, or each element of a collection, into SQL literal text for a given
 * DataType and returns one string per value. Format drains Enumerate, which decides whether the
 * value is a scalar or a sequence. FormatValue maps null, DBNull and Unknown to NULL and then
 * dispatches on the data type to protected virtual hooks that a subclass can override.
 */
namespace GrapeCity.DataModel.SemanticModeling.Extensibility
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Globalization;
    using Definition;

    public class LiteralFormatter
    {
        /// <summary>
        /// For example, an int[] of {1, 2} with DataType.Integer gives {"1", "2"}, and a null value
        /// gives {"NULL"}.
        /// </summary>
        public string[] Format(DataType dataType, object value)
        {
            using (var enumerator = Enumerate(dataType, value).GetEnumerator())
            {
                var values = new List<string>();
                while (enumerator.MoveNext())
                {
                    values.Add(enumerator.Current);
                }
                return values.ToArray();
            }
        }

        private IEnumerable<string> Enumerate(DataType dataType, object value)
        {
            var enumerable = value as IEnumerable;
            // Strings and byte arrays are IEnumerable, but each stands for one literal. They are
            // formatted whole rather than split into characters or bytes.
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
            // An Unknown type yields NULL even when the value is not null. This check comes before
            // the switch, so no hook sees a null.
            if (value == null || value is DBNull || dataType == DataType.Unknown)
            {
                return "NULL";
            }

            switch (dataType)
            {
                case DataType.DateTime:
                    // This is an unboxing cast, so the value must be a boxed DateTime. Any other
                    // type throws InvalidCastException.
                    return FormatDateTime((DateTime)value);

                case DataType.Float:
                    return FormatFloat(value);

                case DataType.Boolean:
                    return FormatBoolean(value);

                case DataType.String:
                    return FormatString(Convert.ToString(value, CultureInfo.InvariantCulture));

                case DataType.Binary:
                    return FormatBinary((byte[])value);

                case DataType.Integer:
                    return FormatInteger(value);

                case DataType.Decimal:
                    return FormatDecimal(value);

                case DataType.All:
                case DataType.EntityKey:
                    return Convert.ToString(value, CultureInfo.InvariantCulture);

                default:
                    // Any DataType not listed in this switch throws.
                    throw new ArgumentOutOfRangeException();
            }
        }

        protected virtual string FormatDateTime(DateTime value)
        {
            // The ".fff" part is added only when Millisecond is nonzero. Ticks below one
            // millisecond are dropped in both formats.
            var format = value.Millisecond == 0 ? "yyyy-MM-dd HH:mm:ss" : "yyyy-MM-dd HH:mm:ss.fff";
            return string.Format("'{0}'", value.ToString(format, CultureInfo.InvariantCulture));
        }

        protected virtual string FormatString(string value)
        {
            // Single quotes are doubled, so it's becomes N'it''s'.
            return string.Format("N'{0}'", value.Replace("'", "''"));
        }

        protected virtual string FormatBinary(byte[] value)
        {
            // BitConverter gives "1A-FF" for {0x1A, 0xFF}, and removing the dashes yields 0x1AFF.
            // An empty array gives just 0x.
            return "0x" + BitConverter.ToString(value).Replace("-", string.Empty);
        }

        protected virtual string FormatFloat(object value)
        {
            // The round-trip "R" format keeps full float and double precision. Other numeric types
            // go through invariant Convert.ToString.
            if (value is float || value is double) return ((IFormattable)value).ToString("R", CultureInfo.InvariantCulture);
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        protected virtual string FormatBoolean(object value)
        {
            // Strings such as "True" are parsed by Convert.ToBoolean. The result is always 1 or 0.
            return Convert.ToBoolean(value, CultureInfo.InvariantCulture) ? "1" : "0";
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
