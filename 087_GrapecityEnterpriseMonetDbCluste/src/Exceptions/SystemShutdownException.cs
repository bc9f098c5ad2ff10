/*
 * Internal exception with a fixed shutting-down message, optionally wrapping an inner exception.
 */
using System;

namespace Grapecity.Enterprise.MonetDb.Cluster.Client.Exceptions;

internal class SystemShutdownException : Exception
{
    public SystemShutdownException(Exception inner = null) : base("The cluster client system is shutting down", inner)
    {
    }
}
