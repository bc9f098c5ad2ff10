/*
 * Converts an expression to text through FormatText, which always receives a length, and reports
 * String as the result type. When no length argument is given, "4000" is used. When the first
 * argument heads a NextDescriptor chain, each node is converted separately and the pieces are
 * joined with commas. With an explicit length, that same length descriptor is paired with every
 * node.
 */
using GrapeCity.DataModel.SemanticModeling.Extensibility;

namespace GrapeCity.DataModel.RelationalProvider.Querying.FunctionBuilders.Conversion {
  using SqlFunction = GrapeCity.DataModel.SemanticModeling.RelationalModel.FunctionFormatter;
  internal class TextFunctionBuilder : FunctionBuilder
  {
    private readonly SqlFunction _formatter;

    private const SqlDataType _returnType = SqlDataType.String;

    internal TextFunctionBuilder(SqlFunction formatter) : base(SqlDataType.String)
    {
      _formatter = formatter;
    }

    public override string FunctionName => "Text";

    protected string OnFormatValueImpl(SqlExpressionDescriptor[] arguments)
    {
      // With one argument, Text(x) becomes FormatText(x, "4000"). Only the new descriptor's
      // SqlExpression is read, so its Int32 type and false flag do not affect the output here.
      if (arguments.Length == 1)
      {
        var inputLength = new SqlExpressionDescriptor("4000", SqlDataType.Int32, false);
        return _formatter.FormatText(arguments[0].SqlExpression, inputLength.SqlExpression);
      }
      return _formatter.FormatText(arguments[0].SqlExpression, arguments[1].SqlExpression);
    }

    protected override string OnFormatValue(SqlExpressionDescriptor[] arguments)
    {
      if (arguments.Length == 1 && arguments[0].NextDescriptor != null)
      {
        var result = new System.Collections.Generic.List<string>();
        for (var sqlNodeDescriptor = arguments[0]; sqlNodeDescriptor != null; sqlNodeDescriptor = sqlNodeDescriptor.NextDescriptor)
          result.Add(OnFormatValueImpl(new SqlExpressionDescriptor[]
          {
            sqlNodeDescriptor
          }));
        return string.Join(",", result);
      }
      // The one length is reused for every node; for example a chain a→b with length 10 yields
      // FormatText(a, 10) + "," + FormatText(b, 10).
      if (arguments.Length == 2 && arguments[0].NextDescriptor != null)
      {
        var result = new System.Collections.Generic.List<string>();
        var length = arguments[1];
        for (var sqlNodeDescriptor = arguments[0]; sqlNodeDescriptor != null; sqlNodeDescriptor = sqlNodeDescriptor.NextDescriptor)
          result.Add(OnFormatValueImpl(new SqlExpressionDescriptor[]
          {
            sqlNodeDescriptor,length
          }));
        return string.Join(",", result);
      }

      // This covers no chain, or more than two arguments; at most the first two are read.
      return OnFormatValueImpl(arguments);
    }
  }
}
