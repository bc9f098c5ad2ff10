/*
 * Defines an exception type whose message and optional cause pass straight to Exception.
 */
using System;

namespace Grapecity.Enterprise.Scheduler.Common.Exceptions
{
    public class SystemUnavailableException : Exception
    {
        /// <summary>
        /// innerException defaults to null, so a message alone is enough.
        /// </summary>
        public SystemUnavailableException(string message, Exception innerException = null) :
            base(message, innerException)
        {
        }
    }
}
