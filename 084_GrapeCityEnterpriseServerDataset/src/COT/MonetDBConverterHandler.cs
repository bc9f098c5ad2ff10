
/*
 * Tells the converter layer that booleans are stored as bytes, with 1 meaning true, and supplies a
 * placeholder value for null for each supported type.
 */
namespace Grapecity.Enterprise.Server.Dataset.COT;

internal class MonetDBConverterHandler : IConverterHandler
{
    public object GetBooleanTrueConstant()
    {
        return (byte)1;
    }

    public Type GetBooleanType()
    {
        return typeof(byte);
    }

    public Type GetFieldOutputType(Type actualType)
    {
        // Stored bytes are reported as bool, which reverses the mapping in GetBooleanType.
        return actualType == typeof(byte) ? typeof(bool) : actualType;
    }

    public object GetNullValue(Type actualType)
    {
        if (actualType == typeof(double))
            return double.MinValue;
        else if (actualType == typeof(DateTime))
            return DateTime.MinValue;
        else if (actualType == typeof(string))
            return "\f";
        else if (actualType == typeof(byte))
            return (byte)2;
        else
            return DBNull.Value;
    }
}
