/*
 * Maps a CLR type to the model's logical attribute type through its TypeCode. Integer,
 * floating-point and decimal types become Number, Char and String become String, and Boolean and
 * DateTime keep their own kinds.
 */
using System;
using GrapeCity.Enterprise.Analysis.Modeling.Abstractions;

namespace GrapeCity.Enterprise.Analysis.Modeling.Processor
{
    internal static class Converter
    {
        public static AttributeLogicalDataType ToModelType(this Type t)
        {
            switch (Type.GetTypeCode(t))
            {
                case TypeCode.Boolean:
                    return AttributeLogicalDataType.Boolean;
                case TypeCode.Char:
                case TypeCode.String:
                    return AttributeLogicalDataType.String;
                case TypeCode.SByte:
                case TypeCode.Byte:
                case TypeCode.Int16:
                case TypeCode.UInt16:
                case TypeCode.Int32:
                case TypeCode.UInt32:
                case TypeCode.Int64:
                case TypeCode.UInt64:
                case TypeCode.Single:
                case TypeCode.Double:
                case TypeCode.Decimal:
                    return AttributeLogicalDataType.Number;
                case TypeCode.DateTime:
                    return AttributeLogicalDataType.DateTime;
                // Every other TypeCode falls back to String. This includes Object, which covers
                // Guid, TimeSpan and nullable types such as int?, and Empty, which is what a null
                // Type reports.
                default:
                    return AttributeLogicalDataType.String;
            }
        }
    }
}
