/*
 * Base class for operator builders. Each operator is a DAX symbol that is emitted as a named
 * function node with a fixed result type. Subclasses supply only the symbol, the mapped function
 * name and the type, unless they override Build.
 */
using System.Collections.Generic;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Common;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DAX;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Data.Abstractions;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.DaxEngine.Function
{
  internal abstract class BaseOperatorFunctionBuilder : DaxOperatorFunctionBuilder
  {
    protected string _mappedFunctionName;
    protected string _functionName;
    protected DataType _returnType;
    /// <summary>
    /// The op symbol becomes FunctionName, and functionName becomes MappedFunctionName, which
    /// labels the built node.
    /// </summary>
    internal BaseOperatorFunctionBuilder(string op, string functionName,DataType type)
    {
      _functionName = op;
      _mappedFunctionName = functionName;
      _returnType = type;
    }

    public override string MappedFunctionName => _mappedFunctionName;
    public override string FunctionName => _functionName;
    public override DataType ReturnDataType => _returnType;

    /// <summary>
    /// The node is a function call named by MappedFunctionName, and all compiled arguments are
    /// added as children in order. Its type is the fixed return type, whatever the operand types
    /// are.
    /// </summary>
    public override CompileNode Build(IBuildContext buildContext, IReadOnlyList<CompileNode> arguments,
      bool bFilter)
    {
      var label = new ExpressionItem(MappedFunctionName, ExpressionType.Function);
      var node = BuildNode(label);
      node.AddChildren(arguments);
      node.DataType = ReturnDataType;
      return node;
    }
  }
}
