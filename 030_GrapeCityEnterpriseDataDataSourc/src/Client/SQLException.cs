using System.Data.Common;

namespace GrapeCity.Enterprise.Data.DataSource.MonetDB.Client
{
    /// <summary>
    /// An error reported by the server or the client, with its five-character SQL state.
    /// </summary>
    public class SQLException : DbException
    {
        public SQLException(string reason, string sqlState) : base(reason)
        {
            SqlState = sqlState;
        }

        public override string SqlState { get; }
    }

    /// <summary>An error after which the connection can't be used any more (SQL state class 08).</summary>
    public class SQLNonTransientConnectionException : SQLException
    {
        public SQLNonTransientConnectionException(string reason, string sqlState) : base(reason, sqlState)
        {
        }
    }
}
