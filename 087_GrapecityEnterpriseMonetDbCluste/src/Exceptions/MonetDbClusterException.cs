/*
 * Exception that carries a numeric error code alongside the message and an optional inner
 * exception; the code is set once at construction.
 */
using System;

namespace Grapecity.Enterprise.MonetDb.Cluster.Client.Exceptions;

public class MonetDbClusterException : Exception
{
    public MonetDbClusterException(int errorCode, string message) : base(message)
    {
        ErrorCode = errorCode;
    }
    
    public MonetDbClusterException(int errorCode, string message, Exception innerException) : base(message, innerException)
    {
        ErrorCode = errorCode;
    }

    public int ErrorCode { get; }
}
