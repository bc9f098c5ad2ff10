/*
 * A plain data holder for one result column: its position, .NET type, name, caption, source table
 * and alias, and whether nulls are allowed.
 */
namespace GrapeCity.Enterprise.Data.DataSource.MongoDB.Internal
{
  using System;

  internal class DataColumnModel
  {
    public int Ordinal { get; set; }

    public Type DataType { get; set; }

    public string ColumnName { get; set; }

    public string Caption { get; set; }

    public string TableName { get; set; }

    public string TableAlias { get; set; }

    public bool AllowDBNull { get; set; }
  }
}
