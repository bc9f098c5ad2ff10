/*
 * Exception carrying only a caller-supplied message, with no extra data or behaviour.
 */
using System;

namespace GrapeCity.Enterprise.Data.DataSource.MongoDB.Internal
{
    public class InvalidMongoDBVersionException : Exception
    {
        public InvalidMongoDBVersionException(string msg) : base(msg)
        {
        }
    }
}
