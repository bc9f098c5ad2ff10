/*
 * Describes a user renaming of tables and columns, each column carrying a logical type name, and
 * maps that name to a CLR type.
 */
using System;

namespace GrapeCity.Data.DataSource.Common.DataType
{
  public class UserSchema
  {
    public UserSchema.Table[] Tables { get; set; }
    public class Table
    {
      public string NewTableName { get; set; }
      public string OriginTableName { get; set; }
      public UserSchema.Column[] Columns { get; set; }
    }

    public class Column
    {
      public string OriginColumnName { get; set; }
      public string NewColumnName { get; set; }
      public string DataType { get; set; }
    }

    public enum LogicalDataType
    {
      Number,
      String,
      DateTime,
      Boolean,
      Date,
    }
    public static Type GetClrType(string dataType)
    {
      // Parsing ignores case, so "number" and "NUMBER" both give double. Date and DateTime both
      // map to DateTime. Null, unknown text, or a number outside the enum throws
      // NotSupportedException.
      if (Enum.TryParse(dataType, true, out LogicalDataType type))
      {
        switch (type)
        {
          case LogicalDataType.Number:
            return typeof(double);
          case LogicalDataType.String:
            return typeof(string);
          case LogicalDataType.DateTime:
            return typeof(DateTime);
          case LogicalDataType.Boolean:
            return typeof(bool);
          case LogicalDataType.Date:
            return typeof(DateTime);
        }
      }
      throw new NotSupportedException("Unsupported column data type.");
    }
  }
}
