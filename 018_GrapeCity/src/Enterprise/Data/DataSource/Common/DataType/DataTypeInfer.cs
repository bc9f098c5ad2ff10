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

        /// <summary>
        /// The type a text value reads as: a number before a date, so "2024" is a number; empty or
        /// other text is a string.
        /// </summary>
        public static Type Infer(string value)
        {
            if (string.IsNullOrEmpty(value))
                return typeof(string);
            if (double.TryParse(value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out _))
                return typeof(double);
            if (DateTime.TryParse(value, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out _))
                return typeof(DateTime);
            if (bool.TryParse(value, out _))
                return typeof(bool);
            return typeof(string);
        }
    }
}
