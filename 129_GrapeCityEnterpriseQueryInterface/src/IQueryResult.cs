using System;
using System.Collections.Generic;

namespace GrapeCity.Enterprise.Query.Interface
{
    /// <summary>
    /// One query result: the columns as (name, type) pairs, and rows holding one value per column,
    /// in column order.
    /// </summary>
    public interface IQueryResult
    {
        (string, Type)[] Columns { get; }

        IEnumerable<object[]> Rows { get; }
    }
}
