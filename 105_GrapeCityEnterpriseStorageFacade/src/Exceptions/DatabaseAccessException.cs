/*
 * Wraps any exception met while accessing the database under code 10013, keeping it as
 * InnerException.
 */
using System;

namespace GrapeCity.Enterprise.Storage.Facade.Exceptions
{
    public class DatabaseAccessException : StorageException
    {
        public override int ErrorCode => 10013;

        public DatabaseAccessException(Exception innerException)
            : base("An error occured when accessing database.", innerException)
        {
        }
    }
}
