/*
 * Defines a two-level exception hierarchy: SemanticModelingException derives from LancerException,
 * so a handler catching LancerException also catches semantic-modeling failures. Each class offers
 * the standard constructor set and forwards every argument unchanged to its base.
 */
using System;
using System.Runtime.Serialization;

namespace GrapeCity.DataModel.SemanticModeling
{
    /// <summary>Lancer的异常类型。</summary>
    [Serializable]
    public class LancerException : Exception
    {
        public LancerException()
        {
        }

        public LancerException(string message) : base(message)
        {
        }

        public LancerException(string message, Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// Protected so that derived serializable types such as SemanticModelingException can chain
        /// to it when rebuilt from serialized data.
        /// </summary>
        protected LancerException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    /// <summary>语义建模异常。</summary>
    [Serializable]
    public class SemanticModelingException : LancerException
    {
        public SemanticModelingException()
        {
        }

        public SemanticModelingException(string message) : base(message)
        {
        }

        public SemanticModelingException(string message, Exception innerException) : base(message, innerException)
        {
        }

        protected SemanticModelingException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
