/*
 * Passes only the first argument's expression to FormatDateOnly and reports DateTime as the result
 * type through the base constructor. Later arguments are ignored, and an empty arguments array
 * throws IndexOutOfRangeException before the formatter is reached.
 */
using GrapeCity.DataModel.SemanticModeling.Extensibility;

namespace GrapeCity.DataModel.RelationalProvider.Querying.FunctionBuilders.DateTime {
  using SqlFunction = GrapeCity.DataModel.SemanticModeling.RelationalModel.FunctionFormatter;
  internal class DateOnlyFunctionBuilder : FunctionBuilder
  {
    private readonly SqlFunction _formatter;

    private const SqlDataType _returnType = SqlDataType.DateTime;

    internal DateOnlyFunctionBuilder(SqlFunction formatter) : base(SqlDataType.DateTime)
    {
      _formatter = formatter;
    }

    public override string FunctionName => "DateOnly";
  
    protected override string OnFormatValue(SqlExpressionDescriptor[] arguments)
    {
      return _formatter.FormatDateOnly(arguments[0].SqlExpression);
    }
  }
}
