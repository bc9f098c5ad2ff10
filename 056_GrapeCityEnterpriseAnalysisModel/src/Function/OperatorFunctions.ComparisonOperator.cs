/*
 * Defines the comparison operator builders, all returning Boolean. EqualTo also simplifies a
 * comparison against a constant that reads as a truth value into the other operand or its
 * negation, and falls back to a plain EqualTo node otherwise.
 */
using System.Collections.Generic;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Common;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Data.Abstractions;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.DaxEngine.Function
{
  internal abstract class ComparisonOperatorFunctionBuilder : BaseOperatorFunctionBuilder
  {
    internal ComparisonOperatorFunctionBuilder(string op, string functionName,DataType type):
      base(op, functionName,type)
    {
    }
    internal ComparisonOperatorFunctionBuilder(string op, string functionName) :
      this(op, functionName, DataType.Boolean)
    {
    }
  }
  internal class EqualToOperatorFunctionBuilder : ComparisonOperatorFunctionBuilder
  {
    internal EqualToOperatorFunctionBuilder() : base("=", "EqualTo")
    {
      
    }
    public override CompileNode Build(IBuildContext buildContext, IReadOnlyList<CompileNode> arguments, bool bFilter)
    {
      // Map tries to treat nodeRight as a constant truth value and returns null when no
      // simplification applies.
      CompileNode Map(CompileNode nodeLeft, CompileNode nodeRight)
      {
        if (nodeRight.NodeType == ExpressionType.Constant)
        {
          var value = nodeRight.QueryItem.Value.ToString();
          bool isBoolean = bool.TryParse(value, out var constBoolean);
          // The integer test takes precedence, so "1" or "0" follows the integer path even though
          // it is not parsed as a bool.
          bool isInteger = int.TryParse(value, out var constInt);
          if (isInteger)
          {
            // An integer constant simplifies only a Boolean expression, where any nonzero value
            // counts as true. For example, (A > B) = 5 reduces to A > B.
            if (!nodeLeft.IsBooleanExpression)
            {
              return null;
            }

            constBoolean = constInt != 0;
          }
          else if (!isBoolean || (constBoolean && nodeLeft.NodeType == ExpressionType.Column && buildContext.IsSupportBoolean()))
          {
            // need to mapped to integer value 1
            return null;
          }

          // A true constant returns the other operand unchanged. A false one wraps it in Not, so
          // (A > B) = FALSE becomes Not(A > B).
          if (constBoolean)
          {
            return nodeLeft;
          }

          var notLabel = new ExpressionItem("Not", ExpressionType.Function);
          var notNode = BuildNode(notLabel);
          notNode.AddChild(nodeLeft);
          return notNode;
        }

        return null;
      }

      // Both orders are tried, so a constant on either side is simplified. If neither applies, a
      // normal EqualTo node is built.
      var result = Map(arguments[0], arguments[1]);
      if (result != null)
      {
        return result;
      }

      result = Map(arguments[1], arguments[0]);
      if (result != null)
      {
        return result;
      }
      return base.Build(buildContext, arguments, bFilter);
    }
  }

  internal class GreaterThanOperatorFunctionBuilder : ComparisonOperatorFunctionBuilder
  {
    public GreaterThanOperatorFunctionBuilder() : base(">", "GreaterThan")
    {
    }
  }

  internal class GreaterThanOrEqualToOperatorFunctionBuilder : ComparisonOperatorFunctionBuilder
  {
    public GreaterThanOrEqualToOperatorFunctionBuilder() : base(">=", "GreaterThanOrEqualTo")
    {
    }
  }

  internal class LessThanOperatorFunctionBuilder : ComparisonOperatorFunctionBuilder
  {
    public LessThanOperatorFunctionBuilder() : base("<", "LessThan")
    {
    }
  }

  internal class LessThanOrEqualToOperatorFunctionBuilder : ComparisonOperatorFunctionBuilder
  {
    public LessThanOrEqualToOperatorFunctionBuilder() : base("<=", "LessThanOrEqualTo")
    {
    }
  }
}
