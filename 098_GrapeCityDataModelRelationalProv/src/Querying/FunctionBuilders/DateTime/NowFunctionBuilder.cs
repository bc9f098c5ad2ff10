/*
 * Emits the formatter's current date-and-time expression. It takes no input, so the arguments
 * array is never read, and DateTime is handed to the base constructor as the result type.
 */
using GrapeCity.DataModel.SemanticModeling.Extensibility;

namespace GrapeCity.DataModel.RelationalProvider.Querying.FunctionBuilders.DateTime {
  using SqlFunction = GrapeCity.DataModel.SemanticModeling.RelationalModel.FunctionFormatter;
  internal class NowFunctionBuilder : FunctionBuilder
  {
    private readonly SqlFunction _formatter;

    private const SqlDataType _returnType = SqlDataType.DateTime;

    public NowFunctionBuilder(SqlFunction formatter) : base(SqlDataType.DateTime)
    { 
      _formatter = formatter;
    }

    public override string FunctionName => "Now";

    protected override string OnFormatValue(SqlExpressionDescriptor[] arguments)
    {
      return _formatter.FormatNow();
    }
  }
}
