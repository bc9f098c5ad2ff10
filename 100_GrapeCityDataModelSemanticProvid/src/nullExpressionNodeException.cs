using GrapeCity.DataModel.SemanticModeling;
using System;
using System.Runtime.Serialization;

namespace GrapeCity.DataModel.SemanticProvider
{
    /// <summary>
    /// Исключение, которое выбрасывается, если узел выражения равен null.
    /// </summary>
    [Serializable]
    public class NullExpressionNodeException : SemanticModelingException
    {
        /// <summary>
        /// Конструктор для <see cref="NullExpressionNodeException"/> класса
        /// с сообщением об ошибке.
        /// </summary>
        public NullExpressionNodeException() : base("Expression node cannot be a null reference.")
        {
        }

        /// <summary>
        /// Needed for [Serializable]: it rebuilds a serialized instance, with the base constructor
        /// restoring its state from info.
        /// </summary>
        protected NullExpressionNodeException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
