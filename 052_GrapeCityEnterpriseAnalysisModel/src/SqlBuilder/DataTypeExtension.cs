/*
 * Maps a DataType flag value to the CLR type that represents it, returning null for Any and
 * throwing for values that match none of the tested flags.
 */
using System;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Data.Abstractions;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.SqlBuilder
{
    public static class DataTypeExtension
    {
        public static Type ToSystemType(this DataType type)
        {
            if (type == DataType.Any)
                return null;
            // Each test needs every bit of the flag to be set, and the first match wins, so a
            // value carrying both the Date and the Float bits maps to DateTime.
            if ((type & DataType.Date) == DataType.Date)
                return typeof(DateTime);
            if ((type & DataType.Float) == DataType.Float)
                return typeof(double);
            if ((type & DataType.Decimal) == DataType.Decimal)
                return typeof(decimal);
            if ((type & DataType.Int) == DataType.Int)
                return typeof(int);
            if ((type & DataType.Boolean) == DataType.Boolean)
                return typeof(bool);
            if ((type & DataType.Text) == DataType.Text)
                return typeof(string);
            if ((type & DataType.BinaryLarge) == DataType.BinaryLarge)
                return typeof(byte[]);

            if ((type & DataType.Guid) == DataType.Guid)
                return typeof(Guid);

            throw new NotSupportedException($"Unsupported data type: {type}.");
        }
    }
}
