namespace GrapeCity.Enterprise.Analysis.Modeling.Query.DataProvider.Abstractions
{
    using System;

    /// <summary>
    /// Generated query text with the descriptions of its result fields.
    /// </summary>
    public class QueryInfo
    {
        public QueryInfo(string query, DataField[] dataFields)
        {
            Query = query ?? throw new ArgumentNullException(nameof(query));
            DataFields = dataFields;
        }

        public string Query { get; }

        public DataField[] DataFields { get; }
    }
}
