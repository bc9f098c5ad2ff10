/*
 * Defines a StorageException subtype, built from a message and optionally a wrapped inner
 * exception, that reports its own fixed error code.
 */
#nullable enable

using System;
using GrapeCity.Enterprise.Storage.Facade.Exceptions;

namespace GrapeCity.Enterprise.Storage.Tools
{
    public class ParallelMigrationException : StorageException
    {
        public ParallelMigrationException(string message, Exception inner) : base(message, inner)
        {
        }

        public ParallelMigrationException(string message) : base(message)
        {
        }

        /// <summary>
        /// Same value for every instance, whichever constructor built it.
        /// </summary>
        public override int ErrorCode => 10801;
    }
}
