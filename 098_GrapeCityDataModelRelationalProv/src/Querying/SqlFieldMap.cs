/*
 * Pairs a name with a sequence of field expressions; both are stored as passed, so later changes
 * to that sequence show through Fields.
 */
namespace GrapeCity.DataModel.RelationalProvider.Querying
{
  using System.Collections.Generic;

    internal class SqlFieldMap
  {
    private readonly string _name;
    private readonly IEnumerable<SqlExpression> _fields;

    public SqlFieldMap(string name, IEnumerable<SqlExpression> fields)
    {
      _name = name;
      _fields = fields;
    }

    public string Name => _name;
    public IEnumerable<SqlExpression> Fields => _fields;
  }
}
