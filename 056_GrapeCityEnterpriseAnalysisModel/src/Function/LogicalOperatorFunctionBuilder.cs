/*
 * Abstract base for the logical operator builders that forwards the symbol, name and type to the
 * operator base; the two-argument constructor fixes the result type to Boolean.
 */
using System;

using GrapeCity.Enterprise.Analysis.Modeling.Query.Data.Abstractions;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.DaxEngine.Function
{
    /// <summary>
    /// 逻辑操作
    /// </summary>
    abstract class LogicalOperatorFunctionBuilder : BaseOperatorFunctionBuilder
    {
        #region 构造函数
        internal LogicalOperatorFunctionBuilder(string op, string functionName, DataType type)
            : base(op, functionName, type)
        { }

        internal LogicalOperatorFunctionBuilder(string op, string functionName)
            : this(op, functionName, DataType.Boolean)
        { }

        #endregion
    }
}
