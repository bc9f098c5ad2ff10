/*
 * Turns a NotIn call into a SQL exclusion test on the first argument's expression. Every later
 * argument may head a NextDescriptor chain, and all chains are flattened into one value list. Null
 * literals are removed from that list and replaced by an IS NOT NULL test. The remaining pieces
 * are joined with AND, mirroring In with OR.
 */
using System.Linq;
using System.Collections.Generic;
using GrapeCity.DataModel.SemanticModeling.Extensibility;

namespace GrapeCity.DataModel.RelationalProvider.Querying.FunctionBuilders.Conditional {
  using SqlFunction = GrapeCity.DataModel.SemanticModeling.RelationalModel.FunctionFormatter;
  internal class NotInFunctionBuilder : FunctionBuilder
  {
    private readonly SqlFunction _formatter;
    private const SqlDataType _returnType = SqlDataType.Boolean;

    internal NotInFunctionBuilder(SqlFunction formatter) : base(SqlDataType.Boolean)
    {
      _formatter = formatter;
    }

    public override string FunctionName => "NotIn";

    protected override string OnFormatValue(SqlExpressionDescriptor[] arguments)
    {
      var hasNull = false;

      // This is a deferred query: Any and ToArray below each re-walk the chains.
      var values = arguments.Skip(1).SelectMany(f =>
      {
        return EnumerateExpressions(f);
      });

      System.Func<string, bool> isNullLiteral = (string s) =>
      {
        return s.Equals("null", System.StringComparison.InvariantCultureIgnoreCase);
      };
      // "null" values (exact text, case-insensitive) become a separate test because NOT IN with a
      // NULL in the list matches no row in SQL. For example x NotIn (1, null) yields "(" +
      // FormatNotIn(x, "1") + " AND x IS NOT NULL)".
      if (values.Any(isNullLiteral))
      {
        hasNull = true;
        values = values.Where(value => !isNullLiteral(value));
      }

      var sqlValues = values.ToArray();

      var items = new List<string>();
      if (sqlValues.Any())
        items.Add(_formatter.FormatNotIn(arguments[0].SqlExpression, string.Join(", ", sqlValues)));
      if (hasNull)
        items.Add(string.Format("{0} IS NOT NULL", arguments[0].SqlExpression));

      // With no values, nothing is excluded, so the condition is the always-true "1=1".
      if (items.Count == 0)
        return "1=1";
      else if (items.Count == 1)
        return items[0];
      else
        return "(" + string.Join(" AND ", items.ToArray()) + ")";
    }

    /// <summary>
    /// Yields this descriptor's expression and then, recursively, each next one: a chain a→b gives
    /// a, then b.
    /// </summary>
    internal static IEnumerable<string> EnumerateExpressions(SqlExpressionDescriptor descriptor)
    {
      yield return descriptor.SqlExpression;
      if (descriptor.NextDescriptor != null)
        foreach (var item in EnumerateExpressions(descriptor.NextDescriptor))
          yield return item;
    }
  }
}
