/*
 * Wraps an expression in the formatter's integer conversion and hands Int32 to the base
 * constructor as the result type. A first argument heading a NextDescriptor chain has each node
 * converted on its own, and the results are joined with commas and no spaces. A chain a→b
 * therefore yields FormatInt(a) + "," + FormatInt(b). Further arguments are not read.
 */
using GrapeCity.DataModel.SemanticModeling.Extensibility;

namespace GrapeCity.DataModel.RelationalProvider.Querying.FunctionBuilders.Conversion {
  using SqlFunction = GrapeCity.DataModel.SemanticModeling.RelationalModel.FunctionFormatter;
  internal class IntFunctionBuilder : FunctionBuilder
  {
    private readonly SqlFunction _formatter;

    private const SqlDataType _returnType = SqlDataType.Int32;

    internal IntFunctionBuilder(SqlFunction formatter) : base(SqlDataType.Int32)
    {
      _formatter = formatter;
    }

    public override string FunctionName => "Int";

    /// <summary>
    /// Converts one expression; it is called once per chain node with a one-element array.
    /// </summary>
    protected string OnFormatValueImpl(SqlExpressionDescriptor[] arguments)
    {
      return _formatter.FormatInt(arguments[0].SqlExpression);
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
