// Stand-in for the KingbaseES driver Kdbndp, which no package registry serves: the driver's
// exception type, raised when the Npgsql connection underneath fails.
using System;
using System.Data.Common;

namespace Kdbndp
{
    public class KingbaseException : DbException
    {
        public KingbaseException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
