/*
 * A query field backed by a semantic-model expression rather than a table column; setting
 * UnderlayingField also copies that field's SQL data type, and its accessibility depth starts at
 * int.MaxValue.
 */
namespace GrapeCity.DataModel.RelationalProvider.Querying
{
  using SemanticProvider.Querying;

    class SqlCustomColumn : SqlExpression
  {
    private readonly Expression _expression;
    private SqlExpression _field;
    private bool _isNullable;

    internal SqlCustomColumn(string fieldName, bool isField, Expression expression) : base(fieldName, isField)
    {
      _expression = expression;
      AccessibilityDepth = int.MaxValue;
    }

    internal Expression Expression => _expression;
    public SqlExpression UnderlayingField { get => _field; set { _field = value; SqlDataType = _field.SqlDataType; } }

    public bool IsNullable { get => _isNullable; set => _isNullable = value; }
  }
}
