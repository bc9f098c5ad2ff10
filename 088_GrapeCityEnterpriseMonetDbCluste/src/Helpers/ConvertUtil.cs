using System;
using System.Globalization;

namespace GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Helpers;

public static class ConvertUtil
{
    /// <summary>
    /// True when the type itself overrides ToString (primitives, strings, dates, Guid...), so the
    /// text is worth showing as it is rather than serialized.
    /// </summary>
    public static bool HasToString(Type type)
    {
        var method = type.GetMethod(nameof(ToString), Type.EmptyTypes);
        return method != null && method.DeclaringType != typeof(object) && method.DeclaringType != typeof(ValueType);
    }

    /// <summary>
    /// Converts a value to the type, unwrapping nullable types and taking Guid, TimeSpan and
    /// DateTimeOffset from their text; null and DBNull stay null.
    /// </summary>
    public static object ChangeType(object value, Type type)
    {
        if (value == null || value == DBNull.Value)
        {
            return null;
        }

        type = Nullable.GetUnderlyingType(type) ?? type;
        if (type.IsInstanceOfType(value))
        {
            return value;
        }
        if (type == typeof(Guid))
        {
            return value is byte[] bytes ? new Guid(bytes) : Guid.Parse(Convert.ToString(value, CultureInfo.InvariantCulture));
        }
        if (type == typeof(TimeSpan))
        {
            return TimeSpan.Parse(Convert.ToString(value, CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
        }
        if (type == typeof(DateTimeOffset))
        {
            return value is DateTime dt ? new DateTimeOffset(dt) : DateTimeOffset.Parse(Convert.ToString(value, CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
        }
        if (type == typeof(string))
        {
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }
        return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
    }
}
