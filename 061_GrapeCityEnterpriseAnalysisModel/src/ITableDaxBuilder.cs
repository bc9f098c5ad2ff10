/*
 * Builds one table's query as a list of element nodes.
 */
using System.Collections.Generic;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.JsonToDaxEngine
{
    internal interface ITableDaxBuilder
    {
        List<IDaxElement> Build();
    }
}
