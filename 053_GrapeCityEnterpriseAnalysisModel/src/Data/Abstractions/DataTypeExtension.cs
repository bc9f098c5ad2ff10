/*
 * Infers a DataType from any value by testing its invariant-culture text in a fixed order: Int32,
 * then Single, then Decimal, then a Boolean instance, then DateTime, else String; null and DBNull
 * give Null.
 */
using System;
using System.Globalization;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.Data.Abstractions
{
  public static class DataTypeExtension
  {
    public static DataType GetDataType(this Object value)
    {
      if (value == null)
        return DataType.Null;
      if (value == System.DBNull.Value)
        return DataType.Null;
      var s = Convert.ToString(value, CultureInfo.InvariantCulture);
      // Order decides the result: "5" is Integer, "3000000000" overflows Int32 but parses as
      // Single so it is Float, and true becomes "True", fails the numeric parses and then matches
      // Boolean.
      if (Int32.TryParse(s, out var tmpInteger))
        return DataType.Integer;
      else if (Single.TryParse(s, System.Globalization.NumberStyles.AllowDecimalPoint | System.Globalization.NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out var tmpFloat))
        return DataType.Float;
      else if (Decimal.TryParse(s, System.Globalization.NumberStyles.AllowDecimalPoint | System.Globalization.NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out var tmpDecimal))
        return DataType.Decimal;
      else if (value is Boolean)
        return DataType.Boolean;
      else if (DateTime.TryParse(s, CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out var tmpData))
        return DataType.DateTime;
      else
        return DataType.String;
    }
  }
}
