/*
 * Exception that carries only a message, passed straight to the base Exception.
 */
using System;

namespace GrapeCity.Enterprise.Data.DataSource.Common.Expression
{
    public class SQLParseException : Exception
    {
        public SQLParseException(string message) : base(message)
        {
        }
    }
}
