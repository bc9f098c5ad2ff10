using System.Collections.Generic;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataProvider.Abstractions;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.ExecutionEngine
{
    /// <summary>
    /// The SQL built for a query table: its text, the fields it returns, the key fields, the
    /// entities it reads and the parameters it takes.
    /// </summary>
    public class QueryResult
    {
        public string Query { get; internal set; }

        public DataField[] DataFields { get; internal set; }

        public IEnumerable<string> PrimaryKeys { get; internal set; }

        public IEnumerable<string> Entities { get; internal set; }

        public IEnumerable<IQueryParameter> Parameters { get; internal set; }
    }
}
