namespace GrapeCity.Enterprise.Data.DataSource.MonetDB.Client
{
    /// <summary>
    /// Object returned by the server as result for auto commit mode requests.
    /// </summary>
    internal sealed class AutoCommitResponse : SchemaResponse
    {
        /// <summary>Whether or not auto commit mode is enabled</summary>
        public bool Autocommit { get;  }

        /// <summary>
        /// Constructor sets the single server auto commit state variable.
        /// </summary>
        public AutoCommitResponse(bool ac)
        {
            // Holds only the server's reported auto-commit state; nothing else is carried.
            Autocommit = ac;
        }
    }
}
