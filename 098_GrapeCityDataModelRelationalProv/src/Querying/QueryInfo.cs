/*
 * Read-only holder that keeps a generated query text together with the semantic fields it answers
 * and the matching data fields, so they can be passed on as one unit.
 */
using System;
using System.Collections.Generic;
using GrapeCity.DataModel.RelationalProvider.Data;
using GrapeCity.DataModel.SemanticProvider.Querying;

namespace GrapeCity.DataModel.RelationalProvider.Querying;
internal class QueryInfo
{
    private readonly string _query;
    private readonly IEnumerable<Field> _semanticFields;
    private readonly DataField[] _dataFields;

    /// <summary>
    /// Query and semanticFields must be non-null. dataFields is stored as given and may be null.
    /// </summary>
    public QueryInfo(string query, IEnumerable<Field> semanticFields, DataField[] dataFields)
    {
        if (query == null)
            throw new ArgumentNullException("query");
        if (semanticFields == null)
            throw new ArgumentNullException("semanticFields");

        _query = query;
        _semanticFields = semanticFields;
        _dataFields = dataFields;
    }

    public string Query
    {
        get { return _query; }
    }

    public IEnumerable<Field> SemanticFields
    {
        get { return _semanticFields; }
    }

    public DataField[] DataFields
    {
        get { return _dataFields; }
    }
}
