namespace GrapeCity.Enterprise.Data.DataSource.MonetDB.Client
{
    /// <summary>
    /// One response of the server to a query, filled line by line after its start of header.
    /// </summary>
    internal interface IResponse
    {
        /// <summary>Takes one line; returns an error text or null.</summary>
        string AddLine(string line, int linetype);

        /// <summary>True while the response expects more lines.</summary>
        bool WantsMore();

        void Close();
    }

    /// <summary>
    /// The response to a statement that changes the schema (&amp;3); it carries no lines.
    /// </summary>
    internal class SchemaResponse : IResponse
    {
        /// <summary>The update count reported for it: success without a row count (JDBC's SUCCESS_NO_INFO).</summary>
        public readonly int state = -2;

        public string AddLine(string line, int linetype) => "Header lines are not supported for a SchemaResponse";

        public bool WantsMore() => false;

        public void Close() { }
    }

    /// <summary>
    /// The response to an insert, update or delete (&amp;2): the affected row count and last id.
    /// </summary>
    internal sealed class UpdateResponse : IResponse
    {
        public readonly long count;
        public readonly string lastid;

        public UpdateResponse(long count, string lastid)
        {
            this.count = count;
            this.lastid = lastid;
        }

        public string AddLine(string line, int linetype) => "Header lines are not supported for an UpdateResponse";

        public bool WantsMore() => false;

        public void Close() { }
    }
}
