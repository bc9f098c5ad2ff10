/*
 * Carries the keyword that SetStatement writes before each assignment. A null or empty keyword is
 * rejected at construction.
 */
using System;


namespace GrapeCity.DataModel.RelationalProvider.Querying;

internal class SetSyntax
{
    private readonly string _set;

    public SetSyntax(string set)
    {
        if (string.IsNullOrEmpty(set))
            throw new ArgumentNullException("set");

        _set = set;
    }

    public string Set
    {
        get { return _set; }
    }
}
