/*
 * Defines the arithmetic operator builders. Each one maps a DAX symbol to a named query function
 * and returns Float unless a type is given. Subtraction alone has its own Build, so that a single
 * operand produces a unary minus node.
 */
using System.Collections.Generic;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Common;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Data.Abstractions;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.DaxEngine.Function
{
  internal abstract class ArithmeticOperatorFunctionBuilder : BaseOperatorFunctionBuilder
  {
    internal ArithmeticOperatorFunctionBuilder(string op, string functionName,DataType type):
      base(op, functionName,type)
    {
    }
    /// <summary>
    /// Without an explicit type, the result is Float even when both operands are integers.
    /// </summary>
    internal ArithmeticOperatorFunctionBuilder(string op, string functionName) :
      this(op, functionName, DataType.Float)
    {
    }
  }

  internal class ExponentialOperatorFunctionBuilder : ArithmeticOperatorFunctionBuilder
  {
    /// <summary>
    /// The ^ symbol maps to the same Exponential function as the Power builder.
    /// </summary>
    public ExponentialOperatorFunctionBuilder() : base("^", "Exponential")
    {
    }
  }

  internal class AddOperatorFunctionBuilder : ArithmeticOperatorFunctionBuilder
  {
    public AddOperatorFunctionBuilder() : base("+", "Add")
    {
    }
  }

  internal class SubtractOperatorFunctionBuilder : ArithmeticOperatorFunctionBuilder
  {
    public SubtractOperatorFunctionBuilder() : base("-", "Subtract")
    {
    }

    public override CompileNode Build(IBuildContext buildContext, IReadOnlyList<CompileNode> arguments, bool bFilter)
    {
      // With one argument, the node is labeled with the symbol "-" as a SingleOperate rather than
      // the Subtract function. For example, -[Amount] yields a unary node with one child.
      if (arguments.Count == 1)
      {
        var label = new ExpressionItem(FunctionName, ExpressionType.SingleOperate);
        var node = BuildNode(label);
        node.AddChildren(arguments);
        node.DataType = ReturnDataType;
        return node;
      }

      return base.Build(buildContext, arguments, bFilter);
    }
  }

  internal class MultiplyOperatorFunctionBuilder : ArithmeticOperatorFunctionBuilder
  {
    public MultiplyOperatorFunctionBuilder() : base("*", "Multiply")
    {
    }
  }

  internal class ModOperatorFunctionBuilder : ArithmeticOperatorFunctionBuilder
  {
    public ModOperatorFunctionBuilder() : base("%", "Mod")
    {
    }
  }
}
