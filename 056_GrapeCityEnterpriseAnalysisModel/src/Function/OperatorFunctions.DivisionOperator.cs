/*
 * Builds Divide as a division that yields Null when the divisor is zero.
 */
using System.Collections.Generic;
using System.Linq;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Common;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.DaxEngine.Function
{
    internal class DivideFunctionBuilder : DivideOperatorFunctionBuilder
  {

    public DivideFunctionBuilder() : base("Divide", "Divide")
    {

    }
    public override CompileNode Build(IBuildContext buildContext, IReadOnlyList<CompileNode> arguments,
      bool bFilter)
    {
      // The base node is the plain division, and its last child is taken as the divisor.
      var divide = base.Build(buildContext, arguments, bFilter);
      var dividedNode = divide.Children.Last();
      var zeroNode = BuildNode(ExpressionItem.Zero);
      var nullNode = BuildNode(ExpressionItem.Null);
      var equelLabel = new ExpressionItem("EqualTo", ExpressionType.Function);
      var equelNode = BuildNode(equelLabel);
      // The same divisor node instance becomes a child of both the division node and this zero
      // test.
      equelNode.AddChild(dividedNode);
      equelNode.AddChild(zeroNode);
      var resultLabel = new ExpressionItem("If", ExpressionType.Function);
      // The result is If(EqualTo(divisor, 0), Null, division). For example, Divide(10, 0) gives
      // Null and Divide(10, 4) gives the division result.
      var result = BuildNode(resultLabel);
      result.AddChild(equelNode);
      result.AddChild(nullNode);
      result.AddChild(divide);
      return result;
    }
  }
}
