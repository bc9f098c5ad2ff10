/*
 * Turns a raw parameter value into a typed query value, either from the modeling DataType alone or
 * from a CLR Type with the DataType as a hint. Each branch parses value.ToString() and returns the
 * parsed result. When parsing fails or the type is not handled, the original object comes back
 * unchanged. The branches that use a Convert call throw instead. For one provider name, doubles
 * are kept as strings.
 */
using GrapeCity.Enterprise.Analysis.Modeling.Query.Data.Abstractions;
using System;

namespace Grapecity.Enterprise.Server.Dataset.Analyzer.COT;

internal static class ParameterValueConverter
{
    /// <summary>
    /// Example: DataType.Integer with "42" returns int 42, while "4.2" fails Int32.TryParse and the
    /// string is returned as given.
    /// </summary>
    public static object ConvertParameterValue(DataType type, object value, string provider)
    {
        switch (type)
        {
            case DataType.Date:
                return Convert.ToDateTime(value);
            case DataType.Number:
                // Both sides are lowered before comparing, so any casing of the provider name
                // matches; the value then goes through as text rather than as a double.
                if ("ClickHouse".ToLower().Equals(provider.ToLower()))
                {
                    return value.ToString();
                }
                if (double.TryParse(value.ToString(), out var x))
                {
                    return x;
                }
                break;
            case DataType.Decimal:
                if (decimal.TryParse(value.ToString(), out var y))
                {
                    return y;
                }
                break;
            case DataType.Integer:
                if (Int32.TryParse(value.ToString(), out var z))
                {
                    return z;
                }
                break;
            case DataType.Boolean:
                if (bool.TryParse(value.ToString(), out var z1))
                {
                    return z1;
                }
                break;
            case DataType.Guid:
                if (Guid.TryParse(value.ToString(), out var z2))
                {
                    return z2;
                }

                break;
            default:
                return value;
        }
        return value;
    }

    public static object ConvertParameterValue(Type type, DataType dataType, object value, string provider)
    {
        // Dispatch is on the TypeCode of the target CLR type. Types without a specific code, such
        // as Guid, fall under TypeCode.Object and rely on dataType.
        var typeCode = Type.GetTypeCode(type);
        switch (typeCode)
        {
            case TypeCode.Int16:
            case TypeCode.UInt16:
                if (Int16.TryParse(value.ToString(), out var x))
                {
                    return x;
                }
                break;
            case TypeCode.Int32:
            case TypeCode.UInt32:
                if (Int32.TryParse(value.ToString(), out int x32))
                {
                    return x32;
                }
                break;
            case TypeCode.Int64:
            case TypeCode.UInt64:
                if (Int64.TryParse(value.ToString(), out var x64))
                {
                    return x64;
                }
                // An Int64 that does not parse, such as a value above Int64.MaxValue, goes to
                // Convert.ToDecimal instead of being returned as-is, so it still becomes numeric;
                // non-numeric text throws here.
                return Convert.ToDecimal(value);
            case TypeCode.Single:
                if (Single.TryParse(value.ToString(), out Single xs))
                {
                    return xs;
                }
                break;
            case TypeCode.Double:
                if ("ClickHouse".ToLower().Equals(provider.ToLower()))
                {
                    return value.ToString();
                }
                if (double.TryParse(value.ToString(), out var x1))
                {
                    return x1;
                }
                break;
            case TypeCode.Decimal:
                if (decimal.TryParse(value.ToString(), out var x2))
                {
                    return x2;
                }
                break;
            case TypeCode.Boolean:
                if (bool.TryParse(value.ToString(), out var x3))
                {
                    return x3;
                }
                break;
            case TypeCode.DateTime:
                if (type == typeof(TimeSpan))
                {
                    return value;
                }
                return Convert.ToDateTime(value);
            case TypeCode.Object:
                // Guid parsing happens only when the modeling type says Guid; any other
                // Object-typed value passes through untouched.
                if (DataType.Guid == dataType)
                {
                    if (Guid.TryParse(value.ToString(), out var xg))
                    {
                        return xg;
                    }
                }
                break;
        }
        return value;
    }
}
