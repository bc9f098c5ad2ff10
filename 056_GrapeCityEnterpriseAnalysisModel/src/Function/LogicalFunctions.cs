/*
 * Builds If and Switch as function nodes whose result type comes from their branch arguments, and
 * defines In and NotIn as Boolean condition builders. Switch becomes a flat list of condition and
 * result pairs. Each condition is built with the registered EqualTo builder, so EqualTo's constant
 * shortcuts also apply inside Switch. The loader registers all four.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Common;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DAX;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Data.Abstractions;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.DaxEngine.Function
{
  internal abstract class BaseLogicalFunctionBuilder : DaxFunctionBuilder
  {
    /// <summary>
    /// The return type is instance state that each Build call overwrites before it reads
    /// ReturnDataType.
    /// </summary>
    protected DataType _returnType;
    public override DataType ReturnDataType => _returnType;

    protected void SetReturnType(DataType type)
    {
      _returnType = type;
    }
  }
  
  internal abstract class BaseConditionFunctionBuilder : DaxScalarFunctionBuilder
  {
    protected override int ArgumentsCount => -1;
    public override DataType ReturnDataType => DataType.Boolean;

    protected BaseConditionFunctionBuilder(string functionName) : base(functionName)
    {
    }
  }

  internal class InFunctionBuilder : BaseConditionFunctionBuilder
  {
    public InFunctionBuilder():base("In")
    {
    }
  }

  internal class NotInFunctionBuilder : BaseConditionFunctionBuilder
  {
    public NotInFunctionBuilder() : base("NotIn")
    {
    }
  }

  internal class IfFunctionBuilder : BaseLogicalFunctionBuilder
  {
    /// <summary>
    /// One Null node instance is shared by every If built by this builder, and it stands in for a
    /// missing else branch.
    /// </summary>
    private readonly CompileNode _null =
      new CompileNode(ExpressionItem.Null, DataType.Unknown);

    public override string FunctionName => "If"; 

    public override CompileNode Build(IBuildContext buildContext, IReadOnlyList<CompileNode> arguments, bool bFilter)
    {
      if (arguments.Count < 2 || arguments.Count > 3)
      {
        throw new InvalidOperationException(
          $"No overload for function '{FunctionName}' takes {arguments.Count} arguments");
      }

      if (arguments[0].DataType != DataType.Boolean)
      {
        throw new InvalidOperationException(
          "The first argument of function '" + FunctionName + "' must be a condition expression");
      }

      // The result type is taken from the true branch only, and the else branch's type is not
      // checked.
      SetReturnType(arguments[1].DataType);
      var label = new ExpressionItem(FunctionName, ExpressionType.Function);
      var node = BuildNode(label);
      node.AddChildren(arguments);
      // With two arguments, the Null node is appended so that the If node always has three
      // children.
      if (arguments.Count < 3)
      {
        node.AddChild(_null);
      }

      node.DataType = ReturnDataType;
      return node;
    }
  }

  internal class LogicalFunctionLoader : FunctionLoader
  {
    internal override void RegisteredFunctions()
    {
      Registered<IfFunctionBuilder>();
      Registered<SwitchFunctionBuilder>();
      Registered<InFunctionBuilder>();
      Registered<NotInFunctionBuilder>();
    }
  }

  /// <summary>
  /// Grammar: Switch( &lt;expression&gt;, &lt;value&gt;, &lt;result&gt;[, &lt;value&gt;, &lt;result&gt;]…[, &lt;else&gt;] )
  /// </summary>
  internal class SwitchFunctionBuilder : BaseLogicalFunctionBuilder
  {
    public override string FunctionName => "Switch";

    public override CompileNode Build(IBuildContext buildContext, IReadOnlyList<CompileNode> arguments, bool bFilter)
    {
      if (arguments.Count < 3)
      {
        throw new InvalidOperationException(
          $"No overload for function '{FunctionName}' takes {arguments.Count} arguments");
      }

      // The result type comes from the last argument, which is the else value or the last result.
      SetReturnType(arguments.LastOrDefault().DataType);
      // A count that is even here means there is an else value, because the expression plus the
      // value and result pairs make an odd count. For example, Switch(x,1,"a",2,"b","c") has 6
      // arguments, gives index 5, pairs i=1 and i=3, then appends "c".
      bool isOdd = arguments.Count % 2 == 0;
      int index = isOdd ? arguments.Count - 1 : arguments.Count;

      List<CompileNode> exps = new List<CompileNode>();
      var expression = arguments[0];
      var builder = buildContext.DaxCompiler.GetFunction("EqualTo");
      // Each pair becomes EqualTo(expression, value) followed by its result, so the expression
      // itself is never a child of the Switch node.
      for (int i = 1; i < index; i += 2)
      {
        var node = builder.Build(buildContext, new[] {expression, arguments[i]}.ToList(), bFilter);
        exps.Add(node);
        exps.Add(arguments[i + 1]);
      }

      if (isOdd)
      {
        exps.Add(arguments[arguments.Count - 1]);
      }

      var label = new ExpressionItem("Switch", ExpressionType.Function);
      var result = BuildNode(label);
      result.AddChildren(exps);
      result.DataType = ReturnDataType;
      return result;
    }
  }
}
