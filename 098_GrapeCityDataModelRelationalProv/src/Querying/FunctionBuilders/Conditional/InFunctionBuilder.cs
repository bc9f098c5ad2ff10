/*
 * Turns an In call into a SQL membership test on the first argument's expression. Each later
 * argument may head a chain of descriptors linked by NextDescriptor, and all chains are flattened
 * into one list of value expressions. Null literals are split off into a separate IS NULL test,
 * and the remaining pieces are joined with OR.
 */
using System.Linq;
using System.Collections.Generic;
using GrapeCity.DataModel.SemanticModeling.Extensibility;

namespace GrapeCity.DataModel.RelationalProvider.Querying.FunctionBuilders.Conditional {
  using SqlFunction = GrapeCity.DataModel.SemanticModeling.RelationalModel.FunctionFormatter;
  internal class InFunctionBuilder : FunctionBuilder
  {
    private readonly SqlFunction _formatter;
      
    private const SqlDataType _returnType = SqlDataType.Boolean;

    internal InFunctionBuilder(SqlFunction formatter) : base(SqlDataType.Boolean)
    {
      _formatter = formatter;
    }

    public override string FunctionName => "In";

    protected override string OnFormatValue(SqlExpressionDescriptor[] arguments)
    {
      var hasNull = false;

      // This is a deferred query, so Any and ToArray below each walk the descriptor chains again.
      var values = arguments.Skip(1).SelectMany(f =>
      {
        return EnumerateExpressions(f);
      });

      System.Func<string, bool> isNullLiteral = (string s) =>
      {
        return s.Equals("null", System.StringComparison.InvariantCultureIgnoreCase);
      };
      // SQL IN never matches NULL, so values whose text is exactly "null" (case-insensitive, no
      // trimming) become their own test. For example x In (1, null, 2) yields "(" + FormatIn(x,
      // "1, 2") + " OR x IS NULL)".
      if (values.Any(isNullLiteral))
      {
        hasNull = true;
        values = values.Where(value => !isNullLiteral(value));
      }

      var sqlValues = values.ToArray();

      var items = new List<string>();
      if (sqlValues.Any())
        items.Add(_formatter.FormatIn(arguments[0].SqlExpression, string.Join(", ", sqlValues)));
      if (hasNull)
        items.Add(string.Format("{0} IS NULL", arguments[0].SqlExpression));

      // With no values at all, the condition is the always-false "0=1".
      if (items.Count == 0)
        return "0=1";
      else if (items.Count == 1)
        return items[0];
      else
        return "(" + string.Join(" OR ", items.ToArray()) + ")";
    }

    /// <summary>
    /// Yields the descriptor's own expression, then recursively each following one, so a chain
    /// a→b→c gives a, b, c; recursion depth equals chain length.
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
