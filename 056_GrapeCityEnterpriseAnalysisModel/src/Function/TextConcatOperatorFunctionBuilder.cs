/*
 * Compiles the "&" concatenation with a Text result type. Every non-text argument is first passed
 * through a TextFunctionBuilder together with a shared constant node, so the base operator
 * receives only text operands.
 */
using System;
using System.Collections.Generic;

using GrapeCity.Enterprise.Analysis.Modeling.Query.Common;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Data.Abstractions;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.DaxEngine.Function
{
    class TextConcatOperatorFunctionBuilder : BaseOperatorFunctionBuilder
    {
        #region 成员变量定义
        /// <summary>
        /// Both fields are created once per builder, and the same instances are reused in every
        /// Build call.
        /// </summary>
        private CompileNode _textLength = new CompileNode(new ExpressionItem(100, ExpressionType.Const), DataType.Double);
        private TextFunctionBuilder _text = new TextFunctionBuilder();
        #endregion

        #region 构造函数
        public TextConcatOperatorFunctionBuilder()
            : base("&", "Concat", DataType.Text)
        {

        }
        #endregion

        #region 编译
        public override CompileNode Build(IBuildContext buildContext, IReadOnlyList<CompileNode> arguments, bool bFilter)
        {
            List<CompileNode> arrArgs = new List<CompileNode>();
            foreach (CompileNode argument in arguments)
            {
                // Arguments whose DataType is exactly Text pass through unchanged; any other type,
                // such as a number, becomes Text(argument, _textLength).
                if (argument.DataType != DataType.Text)
                {
                    CompileNode child = _text.Build(buildContext, new List<CompileNode>() { argument, _textLength }, bFilter);
                    arrArgs.Add(child);
                }
                else
                {
                    arrArgs.Add(argument);
                }
            }
            return base.Build(buildContext, arrArgs, bFilter);
        }
        #endregion
    }
}
