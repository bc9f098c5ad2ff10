/*
 * Records an error tied to a cloud expression. The level, message and message arguments go to the
 * Error base, and the expression is kept in a read-only field exposed through the Expression
 * property. A private serialization constructor passes its data on to the base.
 */
using System;
using System.Runtime.Serialization;
using GrapeCity.DataModel.SemanticModeling.Definition;

namespace GrapeCity.DataModel.SemanticModeling
{
    /// <summary>提供存储一个关于云表达式的错误信息的类。</summary>
    [Serializable]
    public sealed class ExpressionError : Error
    {
        /// <summary>
        /// Set only in the public constructor and never reassigned afterwards; null is stored as
        /// given because no check is made.
        /// </summary>
        private readonly Expression _expression;

        /// <summary>构造类型的新实例。</summary>
        /// <param name="level">错误等级。</param>
        /// <param name="expression">云表达式。</param>
        /// <param name="message">错误信息。</param>
        /// <param name="messageArguments">错误参数。</param>
        public ExpressionError(ErrorLevel level, Expression expression, string message, params object[] messageArguments) : base(level, message, messageArguments)
        {
            _expression = expression;
        }

        /// <summary>
        /// 初始化 <see cref="ExpressionError"/> 类的新实例。
        /// </summary>
        /// <param name="info">保存序列化对象数据的对象。</param>
        /// <param name="context">包含有关源或目标的上下文信息。</param>
        private ExpressionError(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        /// <summary>获取一个云表达式。</summary>
        public Expression Expression => _expression;
    }
}
