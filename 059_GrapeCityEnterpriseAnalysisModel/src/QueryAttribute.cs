/*
 * Adapts a data field of a query result to the model's attribute interface. The column name is
 * taken from the last dot-separated segment of the field name, and the data type comes from the
 * field's .NET type. SystemTypeConvert does that mapping: primitive type codes map to integer,
 * float, numeric, boolean, date-time or varchar, three object types have explicit mappings, and
 * anything else raises InvalidOperationException.
 */
using System;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Data.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataModel.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataProvider.Abstractions;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.ExecutionEngine
{
    class QueryAttribute : IAttribute
    {
        private readonly DataField _dataField;
        private readonly string _name;
        internal QueryAttribute(string name, DataField dataField)
        {
            _dataField = dataField;
            _name = name;
        }

        /// <summary>
        /// For a field named "t.amount" this gives "amount".
        /// </summary>
        public string DbColumnName => _dataField.ShortName();

        public IEntity Entity { get; set; }

        public DataType DataType => SystemTypeConvert.ToDataType(_dataField.Type);

        /// <summary>
        /// Always reported as non-nullable, whatever the underlying field allows.
        /// </summary>
        public bool Nullable => false;

        /// <summary>
        /// This is derived from the mapped type, so only byte[] fields count as blobs.
        /// </summary>
        public bool IsBlob => DataType == DataType.Blob;

        public string Name => _name;

        public Type TypeName => _dataField.Type;
    }

    static class SystemTypeConvert
    {
        internal static DataType ToDataType(this Type type)
        {
            // Type.GetTypeCode returns Empty for null, so a missing type maps to Unknown. Enum
            // types report their underlying integral code and so map to Integer.
            switch (Type.GetTypeCode(type))
            {
                case TypeCode.Empty:
                    return DataType.Unknown;
                // Every non-primitive type lands here, including Nullable<T>. Only Guid, byte[]
                // and TimeSpan are accepted, and any other object type throws.
                case TypeCode.Object:
                    if (type == typeof(Guid))
                    {
                        return DataType.VarChar;
                    }
                    else if (type == typeof(byte[]))
                    {
                        return DataType.Blob;
                    }
                    else if (type == typeof(TimeSpan))
                    {
                        return DataType.DateTime;
                    }
                    throw new InvalidOperationException("Underlaying native type is not supported.");
                case TypeCode.Boolean:
                    return DataType.Boolean;
                case TypeCode.Char:
                    return DataType.VarChar;
                case TypeCode.SByte:
                case TypeCode.Byte:
                case TypeCode.Int16:
                case TypeCode.UInt16:
                case TypeCode.Int32:
                case TypeCode.UInt32:
                case TypeCode.Int64:
                case TypeCode.UInt64:
                    return DataType.Integer;
                case TypeCode.Single:
                case TypeCode.Double:
                    return DataType.Float;
                case TypeCode.Decimal:
                    return DataType.Numeric;
                case TypeCode.DateTime:
                    return DataType.DateTime;
                case TypeCode.String:
                    return DataType.VarChar;
                // Remaining codes, such as DBNull, fall through to the exception.
                default:
                    throw new InvalidOperationException("Underlaying native type is not supported.");
            }
        }
    }
}
