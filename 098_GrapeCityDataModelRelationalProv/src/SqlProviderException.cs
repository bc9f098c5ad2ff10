using System;
using System.Runtime.Serialization;
using GrapeCity.DataModel.SemanticModeling;

namespace GrapeCity.DataModel.RelationalProvider
{
    #region SqlProviderException ...

    /// <summary>
    /// Represents exceptions thrown by the SQL provider.
    /// </summary>
    [Serializable]
    public class SqlProviderException : LancerException
    {
        /// <summary>
        /// No constructor sets this except the deserializing one, so it stays null until InnerQuery
        /// is assigned.
        /// </summary>
        private string _innerQuery;

        /// <summary>
        /// Initializes a new instance of the SqlProviderException class.
        /// </summary>
        public SqlProviderException()
            : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the SqlProviderException class with a specified 
        /// error message.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        public SqlProviderException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the SqlProviderException class with a specified 
        /// error message and a reference to the inner exception that is the cause of this exception.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        /// <param name="innerException">The exception that is the cause of the current exception. 
        /// If the innerException parameter is not a null reference (Nothing in Visual Basic), the current 
        /// exception is raised in a catch block that handles the inner exception.</param>
        public SqlProviderException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Initializes a new instance of the SqlProviderException class with serialized data.
        /// </summary>
        /// <param name="info">The SerializationInfo that holds the serialized object data about the exception being thrown.</param>
        /// <param name="context">The StreamingContext that contains contextual information about the source or destination.</param>
        protected SqlProviderException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // Deserialize information
            _innerQuery = info.GetString(Serialization.InnerQuery);
        }

        #region public methods ...

        /// <summary>
        /// When overridden in a derived class, sets the SerializationInfo with 
        /// information about the exception.
        /// </summary>
        /// <param name="info">The SerializationInfo that holds the serialized object data about 
        /// the exception being thrown.</param>
        /// <param name="context">The StreamingContext that contains contextual information about 
        /// the source or destination.</param>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Save values needed to recreate the exception
            base.GetObjectData(info, context);
            // The base data is written first. A null query is stored as null and read back as
            // null, so a missing query survives the round trip.
            info.AddValue(Serialization.InnerQuery, _innerQuery);
        }

        #endregion  // public methods


        #region public properties ...

        /// <summary>
        /// This is settable after construction, so the query can be attached to an exception that
        /// has already been created.
        /// </summary>
        public string InnerQuery
        {
            get { return _innerQuery; }
            set { _innerQuery = value; }
        }

        #endregion  // public properties

        #region public methods ...

        public override string ToString()
        {
            string s = base.ToString();

            // A null query leaves the output exactly as the base class prints it. An empty string
            // still adds the "InnerQuery:" header followed by an empty line.
            if (InnerQuery == null)
            {
                return s;
            }
            else
            {
                // For a query "SELECT 1", this adds two lines after the base text: "InnerQuery:"
                // and then "SELECT 1".
                return s + Environment.NewLine +
                    "InnerQuery: " + Environment.NewLine +
                    InnerQuery;
            }
        }

        #endregion  // public methods

        #region private class Serialization

        // Define serialization names for properties
        private static class Serialization
        {
            /// <summary>
            /// This key is shared by GetObjectData and the deserializing constructor, so renaming
            /// it stops previously saved data from restoring the query.
            /// </summary>
            public const string InnerQuery = "InnerQuery";
        }

        #endregion
    }

    #endregion
}
