/*
 * Defines math scalar builders that have a fixed argument count and a Float return type.
 */
using GrapeCity.Enterprise.Analysis.Modeling.Query.Common;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Data.Abstractions;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.DaxEngine.Function
{
    internal class BaseMathFunctionBuilder : DaxScalarFunctionBuilder
  {
    /// <summary>
    /// This is set by the constructor and reported through ArgumentsCount.
    /// </summary>
    private int _argumentCount;
    public override DataType ReturnDataType => DataType.Float;
    protected override int ArgumentsCount => _argumentCount;

    internal BaseMathFunctionBuilder(string functionName, int argumentsCount)
      : base(functionName)
    {
      _argumentCount = argumentsCount;
    }

    internal BaseMathFunctionBuilder(string functionName, string queryFunction, int argumentsCount) :
      base(functionName, queryFunction)
    {
      _argumentCount = argumentsCount;
    }
  }
  
  internal class ModFunctionBuilder : BaseMathFunctionBuilder
  {
    public ModFunctionBuilder() : base("Mod", 2)
    {
    }
  }

  internal class PowerFunctionBuilder : BaseMathFunctionBuilder
  {
    /// <summary>
    /// Power maps to the query function Exponential, the same name that the ^ operator uses.
    /// </summary>
    public PowerFunctionBuilder() : base("Power", "Exponential", 2)
    {
    }
  }

  internal class RoundFunctionBuilder : BaseMathFunctionBuilder
  {
    /// <summary>
    /// Round and Trunc both take two arguments, the value and a second operand.
    /// </summary>
    public RoundFunctionBuilder() : base("Round", 2)
    {
    }
  }

  internal class TruncFunctionBuilder : BaseMathFunctionBuilder
  {
    public TruncFunctionBuilder() : base("Trunc", 2)
    {
    }
  }

  internal class SqrtFunctionBuilder : BaseMathFunctionBuilder
  {
    public SqrtFunctionBuilder() : base("Sqrt", 1)
    {
    }
  }

  internal class AbsFunctionBuilder : BaseMathFunctionBuilder
  {
    public AbsFunctionBuilder() : base("Abs", 1)
    {
    }
  }

  internal class FloatFunctionBuilder : BaseMathFunctionBuilder
  {
    public FloatFunctionBuilder() : base("Float", 1)
    {
    }
  }
}
