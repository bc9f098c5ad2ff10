/*
 * A query field holding a constant value and its data type, turned into SQL text by a
 * LiteralFormatter.
 */
namespace GrapeCity.DataModel.RelationalProvider.Querying
{
  using System.Collections;
  using SemanticModeling.Extensibility;
  using SemanticModeling.Definition;

  class SqlLiteral : SqlExpression
  {
    private readonly DataType _dataType;
    private readonly object _value;

    public SqlLiteral(string fieldName, bool isField, DataType dataType, object value)
      : base(fieldName, isField)
    {
      _dataType = dataType;
      _value = value;
    }

    public DataType DataType => _dataType;
    /// <summary>
    /// Strings and byte arrays are enumerable yet single values, so they are excluded; any other
    /// enumerable counts as an array.
    /// </summary>
    public bool IsArray => _value is IEnumerable && !(_value is string || _value is byte[]);
    public object Value => _value;

    public string GetValue(LiteralFormatter formatter)
    {
      // Keeps only the first formatted string; GetValues returns them all, as array values need.
      return formatter.Format(_dataType, _value)[0];
    }

    public string[] GetValues(LiteralFormatter formatter)
    {
      return formatter.Format(_dataType, _value);
    }
  }
}
