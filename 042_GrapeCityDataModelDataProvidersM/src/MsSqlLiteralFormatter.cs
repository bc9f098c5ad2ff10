using System;
using System.Globalization;
using GrapeCity.DataModel.SemanticModeling.Extensibility;

namespace GrapeCity.DataModel.DataProviders.MSSQL
{
  public sealed class MsSqlLiteralFormatter : LiteralFormatter
  {
    protected override string FormatDateTime(DateTime value)
    {
      // Rounds to datetime precision so literals compare the same way as values passed through
      // MsSqlDataParameter.
      value = value.MsSqlRound();
      return base.FormatDateTime(value);
    }

    protected override string FormatInteger(object value)
    {
      decimal num = Convert.ToDecimal(value, CultureInfo.InvariantCulture);
      string str = Convert.ToString(value, CultureInfo.InvariantCulture);
      // A value at or beyond the int limits, or one with a decimal point, gets an explicit BIGINT
      // cast. For example, 3000000000 becomes CAST(3000000000 AS BIGINT) instead of a bare literal.
      // The limits themselves also take this path.
      if (num >= new Decimal(int.MaxValue) || num <= new Decimal(int.MinValue) || str.IndexOf(".", StringComparison.Ordinal) >= 0)
        return string.Format("CAST({0} AS BIGINT)", str);
      return base.FormatInteger(value);
    }
  }
}
