/*
 * Turns a query parameter value into a CLR value matching its declared type. One overload switches
 * on the DataType enum; the other switches on the TypeCode of a CLR type and uses DataType only to
 * recognise Guids. Both parse value.ToString() with TryParse and return the value unchanged when
 * parsing fails or no case matches. For ClickHouse, numeric and double values are passed on as
 * strings.
 */
using System;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Data.Abstractions;

namespace GrapeCity.Enterprise.Server.AnalysisModel.InternalServices
{
    static class ParameterValueConverter
    {
        public static object ConvertParameterValue(DataType type, object value, string provider)
        {
            switch (type)
            {
                case DataType.DateTime:
                    // Convert.ToDateTime throws on an unparsable string instead of falling back to
                    // the original value.
                    return Convert.ToDateTime(value);
                case DataType.Numeric:
                    // Both sides are lowercased, so the provider matches regardless of case, for
                    // example "clickhouse".
                    if ("ClickHouse".ToLower().Equals(provider.ToLower()))
                    {
                        return value.ToString();
                    }
                    if (double.TryParse(value.ToString(), out var dValue))
                    {
                        return dValue;
                    }
                    break;
                case DataType.Decimal:
                    if (decimal.TryParse(value.ToString(), out var deValue))
                    {
                        return deValue;
                    }
                    break;
                case DataType.Int:
                    // Example: "42" returns the int 42, while "4.5" fails to parse and the
                    // original value is returned.
                    if (int.TryParse(value.ToString(), out var iValue))
                    {
                        return iValue;
                    }
                    break;
                case DataType.Boolean:
                    if (bool.TryParse(value.ToString(), out var bValue))
                    {
                        return bValue;
                    }
                    break;
                case DataType.Guid:
                    if (Guid.TryParse(value.ToString(), out var gValue))
                    {
                        return gValue;
                    }
                    break;
            }
            return value;
        }

        public static object ConvertParameterValue(Type type, DataType dataType, object value, string provider)
        {
            switch (Type.GetTypeCode(type))
            {
                // Unsigned types use the signed parser of the same width.
                case TypeCode.Int16:
                case TypeCode.UInt16:
                    if (short.TryParse(value.ToString(), out var sValue))
                    {
                        return sValue;
                    }
                    break;
                case TypeCode.Int32:
                case TypeCode.UInt32:
                    if (int.TryParse(value.ToString(), out var iValue))
                    {
                        return iValue;
                    }
                    break;
                case TypeCode.Int64:
                case TypeCode.UInt64:
                    if (long.TryParse(value.ToString(), out var lValue))
                    {
                        return lValue;
                    }
                    // A value outside the long range, such as "9223372036854775808", goes to
                    // Convert.ToDecimal instead of the unchanged value; non-numeric text makes
                    // that call throw.
                    return Convert.ToDecimal(value);
                case TypeCode.Single:
                    if (float.TryParse(value.ToString(), out var fValue))
                    {
                        return fValue;
                    }
                    break;
                case TypeCode.Double:
                    if ("ClickHouse".ToLower().Equals(provider.ToLower()))
                    {
                        return value.ToString();
                    }
                    if (double.TryParse(value.ToString(), out var dValue))
                    {
                        return dValue;
                    }
                    break;
                case TypeCode.Decimal:
                    if (decimal.TryParse(value.ToString(), out var deValue))
                    {
                        return deValue;
                    }
                    break;
                case TypeCode.Boolean:
                    if (bool.TryParse(value.ToString(), out var bValue))
                    {
                        return bValue;
                    }
                    break;
                case TypeCode.DateTime:
                    if (type == typeof(TimeSpan))
                    {
                        return value;
                    }
                    return Convert.ToDateTime(value);
                // Types with TypeCode.Object are only converted when the data type is Guid;
                // everything else is returned as given.
                case TypeCode.Object:
                    if (dataType != DataType.Guid)
                    {
                        break;
                    }
                    if (Guid.TryParse(value.ToString(), out var gValue))
                    {
                        return gValue;
                    }
                    break;
            }
            return value;
        }
    }
}
