/*
 * Wraps an expression in the formatter's decimal conversion and reports Decimal as the result type
 * through the base constructor. When the first argument heads a NextDescriptor chain, every node
 * is converted separately and the pieces are joined with a bare comma. For example, a→b becomes
 * FormatDecimal(a) + "," + FormatDecimal(b). Later arguments are never read.
 */
using GrapeCity.DataModel.SemanticModeling.Extensibility;

namespace GrapeCity.DataModel.RelationalProvider.Querying.FunctionBuilders.Conversion {
  using SqlFunction = GrapeCity.DataModel.SemanticModeling.RelationalModel.FunctionFormatter;
  internal class DecimalFunctionBuilder : FunctionBuilder
  {
    private readonly SqlFunction _formatter;

    private const SqlDataType _returnType = SqlDataType.Decimal;

    public DecimalFunctionBuilder(SqlFunction formatter) : base(SqlDataType.Decimal)
    {
      _formatter = formatter;
    }

    public override string FunctionName => "Decimal";

    /// <summary>
    /// Converts one expression; the loop below calls this once per chain node with a single-element
    /// array.
    /// </summary>
    protected string OnFormatValueImpl(SqlExpressionDescriptor[] arguments)
    {
      return _formatter.FormatDecimal(arguments[0].SqlExpression);
    }

    protected override string OnFormatValue(SqlExpressionDescriptor[] arguments)
    {
      if (arguments[0].NextDescriptor != null)
      {
        var result = new System.Collections.Generic.List<string>();
        for (var sqlNodeDescriptor = arguments[0]; sqlNodeDescriptor != null; sqlNodeDescriptor = sqlNodeDescriptor.NextDescriptor)
          result.Add(OnFormatValueImpl(new SqlExpressionDescriptor[]
          {
            sqlNodeDescriptor
          }));
        return string.Join(",", result);
      }
      return OnFormatValueImpl(arguments);
    }
  }
}
