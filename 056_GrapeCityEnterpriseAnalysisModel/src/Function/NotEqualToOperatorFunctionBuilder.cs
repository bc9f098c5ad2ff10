/*
 * Compiles "<>" and rewrites a comparison with a boolean-like constant into the other operand or
 * its Not. It tries the constant on the right first, then on the left, and falls back to the base
 * comparison when neither applies.
 */
using System;
using System.Collections.Generic;

using GrapeCity.Enterprise.Analysis.Modeling.Query.Common;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Data.Abstractions;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.DaxEngine.Function
{
    /// <summary>
    /// 不等于操作
    /// </summary>
    class NotEqualToOperatorFunctionBuilder : ComparisonOperatorFunctionBuilder
    {
        #region 构造函数
        public NotEqualToOperatorFunctionBuilder()
            : base("<>", "NotEqualTo")
        { }
        #endregion

        #region 编译
        public override CompileNode Build(IBuildContext buildContext, IReadOnlyList<CompileNode> arguments, bool bFilter)
        {
            // Returns null when no rewrite applies. That happens when the right side is not a
            // constant, the constant is neither an integer nor a bool, an integer meets a
            // non-boolean expression, or false meets a column in a context that supports booleans.
            Func<CompileNode, CompileNode, CompileNode> NespBoolConst = (nodeLeft, nodeRight) =>
            {

                if (nodeRight.NodeType == Common.ExpressionType.Const)
                {
                    string strConst = nodeRight.QueryItem.Value.ToString();

                    bool bParsed = bool.TryParse(strConst, out bool bConst);
                    if (int.TryParse(strConst, out int isConst))
                    {
                        if (!nodeLeft.IsBooleanExpression)
                        {
                            return null;
                        }
                        // Any non-zero integer counts as true, so both 2 and 1 become true.
                        bConst = (isConst != 0);
                    }
                    else if (!bParsed || (!bConst && nodeLeft.NodeType == Common.ExpressionType.Column && buildContext.IsSupportBoolean()))
                    {
                        return null;
                    }

                    // Comparing with false keeps the expression itself, so x <> 0 gives x.
                    // Comparing with true wraps it in Not, so x <> 1 gives Not(x).
                    if (!bConst)
                    {
                        return nodeLeft;
                    }
                    else
                    {
                        CompileNode node = BuildNode(new Common.ExpressionItem("Not", Common.ExpressionType.Function));
                        node.AddChild(nodeLeft);
                        return node;
                    }
                }
                return null;
            };
            CompileNode result = NespBoolConst(arguments[0], arguments[1]);
            if (result != null)
            {
                return result;
            }
            result = NespBoolConst(arguments[1], arguments[0]);
            if (result != null)
            {
                return result;
            }
            return base.Build(buildContext, arguments, bFilter);
        }
        #endregion
    }
}
