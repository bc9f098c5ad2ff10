/*
 * Exposes one row of extracted data as a single GraphQL list of strings. Each cell is converted
 * with ToString, and the null-conditional call keeps null cells as null.
 */
using System.Collections.Generic;
using System.Linq;
using GraphQL.Types;
using GrapeCity.Enterprise.Data.DataExtraction.Abstraction;

namespace Grapecity.Enterprise.Server.Dataset;
public class RowDataGraphType : ObjectGraphType<RowData>
{
    public RowDataGraphType()
    {
        Field<ListGraphType<StringGraphType>>("data",
            "row data",
            resolve: x => x.Source.Data.Select(d => d?.ToString()));
    }
}
