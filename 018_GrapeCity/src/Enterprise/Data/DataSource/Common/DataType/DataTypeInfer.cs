using System;
using GrapeCity.Data.DataSource.Common.Abstraction;

namespace GrapeCity.Enterprise.Data.DataSource.Common.DataType
{
    /// <summary>
    /// Chooses one data type that values of two types both fit into.
    /// </summary>
    public static class DataTypeInfer
    {
        /// <summary>
        /// The same type stays; a NULL (DBNull) side takes the other type; otherwise the compatible type
        /// of DataTypeConverterMatrix, or object when neither converts to the other.
        /// </summary>
        public static Type Refine(Type type1, Type type2)
        {
            if (type1 == type2) return type1;
            if (type1 == null || type1 == typeof(DBNull)) return type2;
            if (type2 == null || type2 == typeof(DBNull)) return type1;
            var (side, compatibleType, converter) = DataTypeConverterMatrix.GetCompatibleTypeConverter(type1, type2);
            return side == ConverterSide.None || converter != null ? compatibleType : typeof(object);
        }
    }
}
