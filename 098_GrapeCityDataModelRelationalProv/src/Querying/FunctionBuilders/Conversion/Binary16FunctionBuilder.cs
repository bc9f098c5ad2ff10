/*
 * Wraps an expression in the formatter's binary conversion and reports Binary as the result type
 * through the base constructor. When the first argument heads a NextDescriptor chain, each node is
 * converted on its own and the results are joined with commas without spaces. A chain a→b
 * therefore yields FormatBinary(a) + "," + FormatBinary(b). Only the first argument is read.
 */
using GrapeCity.DataModel.SemanticModeling.Extensibility;

namespace GrapeCity.DataModel.RelationalProvider.Querying.FunctionBuilders.Conversion {
  using SqlFunction = GrapeCity.DataModel.SemanticModeling.RelationalModel.FunctionFormatter;
  internal sealed class Binary16FunctionBuilder : FunctionBuilder
  {
    private readonly SqlFunction _formatter;

    private const SqlDataType _returnType = SqlDataType.Binary;

    internal Binary16FunctionBuilder(SqlFunction formatter) : base(SqlDataType.Binary)
    {
      _formatter = formatter;
    }

    public override string FunctionName => "Binary16";

    /// <summary>
    /// Converts a single expression; the chain loop below calls it with a one-element array per
    /// node.
    /// </summary>
    protected string OnFormatValueImpl(SqlExpressionDescriptor[] arguments)
    {
      return _formatter.FormatBinary(arguments[0].SqlExpression);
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
