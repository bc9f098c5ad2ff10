/*
 * Exception for DAX parsing errors, carrying a numeric error code that is set apart from the
 * message.
 */
using System;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.DAX;

public class DaxParserException : Exception
{
    /// <summary>
    /// Neither constructor sets this, so it stays 0 unless assigned.
    /// </summary>
    public int ErrorCode { get; set; }
    public DaxParserException(string message) : base(message)
    {
    }
    public DaxParserException(string message,Exception innerException) : base(message,innerException)
    {
    }
}
