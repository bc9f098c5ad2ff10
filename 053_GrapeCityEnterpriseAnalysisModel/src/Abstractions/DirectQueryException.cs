using System;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.Abstractions
{
    /// <summary>What a direct-query error comes from: the user's request or a stage of the engine.</summary>
    public enum ExceptionType
    {
        User,
        UserError,
        Exceed,
        OverflowException,
        Json,
        Execution,
        DataProvider
    }

    /// <summary>An error of a direct query, with its error code and kind.</summary>
    public class DirectQueryException : Exception
    {
        public DirectQueryException(string message) : base(message)
        {
        }

        public DirectQueryException(string message, Exception innerException) : base(message, innerException)
        {
        }

        public int ErrorCode { get; set; }

        public ExceptionType ExceptionType { get; set; }
    }
}
