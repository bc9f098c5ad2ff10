using System;
using System.Collections.Generic;
using GrapeCity.Enterprise.Storage.Facade;

namespace Grapecity.Enterprise.Server.Dataset.Model
{
    /// <summary>
    /// One request of the query endpoint (api/v1/{datasource|dataset|datamodel}/{id}/query): which
    /// document and provider, the query text and its parameters, and how the result is written.
    /// </summary>
    public class QueryModel
    {
        public string DocumentId { get; set; }

        public DataProvider DataProvider { get; set; }

        public IStorageSession StorageSession { get; set; }

        public string Query { get; set; }

        public QueryType QueryType { get; set; }

        public Dictionary<string, string[]> QueryParameters { get; set; } = new Dictionary<string, string[]>();

        public ResultFormat Format { get; set; }

        public FormatOptions Options { get; set; } = new FormatOptions();

        /// <summary>
        /// Replaces the query's parameters by the given ones.
        /// </summary>
        public void SetQueryParameters(Dictionary<string, string[]> parameters)
        {
            QueryParameters = parameters ?? new Dictionary<string, string[]>();
        }
    }

    /// <summary>
    /// How the result set is produced and written: what to do with columns of an unknown type and
    /// with missing parameters, and at most how many rows.
    /// </summary>
    public class FormatOptions
    {
        public UnknownTypeHandle UnknownTypeHandle { get; set; }

        public MissParameterHandle MissParameterHandle { get; set; }

        public int? RowLimit { get; set; }
    }

    /// <summary>
    /// A result set: its columns and its rows, read once by the formatter. Disposing it releases
    /// what the rows still hold (reader, connection).
    /// </summary>
    public class QueryResultModel : IDisposable
    {
        public ColumnInfo[] Columns { get; set; }

        public IEnumerable<IEnumerable<object>> Rows { get; set; }

        public void Dispose()
        {
            (Rows as IDisposable)?.Dispose();
        }
    }

    public class ColumnInfo
    {
        public string ColumnName { get; set; }

        public Type DataType { get; set; }
    }
}
