/*
 * Abstract base for text operator builders that forwards the symbol, name and type to the operator
 * base; the two-argument constructor passes DataType.Boolean as the result type.
 */
using System;

using GrapeCity.Enterprise.Analysis.Modeling.Query.Data.Abstractions;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.DaxEngine.Function
{
    /// <summary>
    /// “文本操作”
    /// </summary>
    abstract class TextOperatorFunctionBuilder : BaseOperatorFunctionBuilder
    {
        #region 构造函数
        internal TextOperatorFunctionBuilder(string op, string functionName, DataType type)
            : base(op, functionName, type)
        { }
        internal TextOperatorFunctionBuilder(string op, string functionName)
            : this(op, functionName, DataType.Boolean)
        { }
        #endregion
    }
}
