/*
 * Statement that defines a named dataset, holding its name and the list of column names given for
 * it.
 */
using System.Collections.Generic;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.DQL
{
    public class DatasetDefineStatement : QueryStatement
    {
        public string Name { get; set; }

        public List<string> ColumnNames { get; } = new List<string>();
    }
}
