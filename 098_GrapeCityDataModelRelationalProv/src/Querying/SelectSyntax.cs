/*
 * Holds the format strings that SelectStatement fills in. Select receives the field block and the
 * FROM block, while Alias, Where, GroupBy and OrderBy each receive a single value. The constructor
 * rejects a null or empty string for any of the five, so every template is present once an
 * instance exists.
 */
using System;

namespace GrapeCity.DataModel.RelationalProvider.Querying;

internal class SelectSyntax
{
    private readonly string _select;
    private readonly string _alias;
    private readonly string _where;
    private readonly string _groupBy;
    private readonly string _orderBy;

    public SelectSyntax(string select, string alias, string where, string groupBy, string orderBy)
    {
        // An empty string is reported as ArgumentNullException, the same as null.
        if (string.IsNullOrEmpty(select))
            throw new ArgumentNullException("select");
        if (string.IsNullOrEmpty(alias))
            throw new ArgumentNullException("alias");
        if (string.IsNullOrEmpty(where))
            throw new ArgumentNullException("where");
        if (string.IsNullOrEmpty(groupBy))
            throw new ArgumentNullException("groupBy");
        if (string.IsNullOrEmpty(orderBy))
            throw new ArgumentNullException("orderBy");

        _select = select;
        _alias = alias;
        _where = where;
        _groupBy = groupBy;
        _orderBy = orderBy;
    }

    public string Select
    {
        get { return _select; }
    }

    public string Alias
    {
        get { return _alias; }
    }

    public string Where
    {
        get { return _where; }
    }

    public string GroupBy
    {
        get { return _groupBy; }
    }

    public string OrderBy
    {
        get { return _orderBy; }
    }
}
