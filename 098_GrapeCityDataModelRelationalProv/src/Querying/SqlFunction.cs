/*
 * A query field that applies a named SQL function, flagged when it aggregates, over a
 * field-expression collection that starts empty and is filled through Fields.
 */
namespace GrapeCity.DataModel.RelationalProvider.Querying
{
  class SqlFunction : SqlExpression
  {
    private readonly string _functionName;
    private readonly bool _isAggregate;
    private readonly SqlExpressionCollection _fields;

    internal SqlFunction(string fieldName, bool isField, string functionName, bool isAggregate)
      : base(fieldName, isField)
    {
      _functionName = functionName;
      _isAggregate = isAggregate;
      _fields = new SqlExpressionCollection();
    }

    public string FunctionName => _functionName;
    public bool IsAggregate => _isAggregate;
    public SqlExpressionCollection Fields => _fields;
  }
}
