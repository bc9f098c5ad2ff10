/*
 * Passes the first two argument expressions, in order, to FormatMod. Int32 is handed to the base
 * constructor as the result type, whatever the operand types are. Fewer than two arguments throw
 * IndexOutOfRangeException.
 */
using GrapeCity.DataModel.SemanticModeling.Extensibility;

namespace GrapeCity.DataModel.RelationalProvider.Querying.FunctionBuilders.Math {
  using SqlFunction = GrapeCity.DataModel.SemanticModeling.RelationalModel.FunctionFormatter;
  internal class ModFunctionBuilder : FunctionBuilder
  {
    private readonly SqlFunction _formatter;

    private const SqlDataType _returnType = SqlDataType.Int32;

    internal ModFunctionBuilder(SqlFunction formatter) : base(SqlDataType.Int32)
    {
      _formatter = formatter;
    }

    public override string FunctionName => "Mod";

    protected override string OnFormatValue(SqlExpressionDescriptor[] arguments)
    {
      return _formatter.FormatMod(arguments[0].SqlExpression, arguments[1].SqlExpression);
    }
  }
}
