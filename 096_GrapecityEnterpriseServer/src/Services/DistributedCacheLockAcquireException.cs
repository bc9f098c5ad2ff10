/*
 * Declares an exception type whose constructors only forward an optional message and inner
 * exception to the base Exception.
 */
using System;

namespace Grapecity.Enterprise.Server.Services;

public class DistributedCacheLockAcquireException : Exception
{
    public DistributedCacheLockAcquireException()
    {
    }

    public DistributedCacheLockAcquireException(string message) : base(message)
    {
    }

    /// <summary>
    /// Keeps the causing exception available as InnerException.
    /// </summary>
    public DistributedCacheLockAcquireException(string message, Exception innerException) : base(message,
        innerException)
    {
    }
}
