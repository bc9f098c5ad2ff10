using System;

namespace GrapeCity.Enterprise.Data.DataSource.MonetDB.Client.Mcl
{
    /// <summary>A failure in the MAPI exchange, such as a refused login.</summary>
    internal class MCLException : Exception
    {
        public MCLException(string message) : base(message) { }
    }

    /// <summary>A server line that does not have the expected form.</summary>
    internal sealed class MCLParseException : MCLException
    {
        public int ErrorOffset { get; }

        public MCLParseException(string message, int errorOffset = 0) : base(message)
        {
            ErrorOffset = errorOffset;
        }
    }
}
