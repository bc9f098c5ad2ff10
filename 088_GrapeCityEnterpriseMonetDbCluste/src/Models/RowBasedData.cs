/*
 * Holds one entity's data as object-array rows indexed by column position, together with each
 * column's name, CLR type and logical type, which picks its writer.
 */
using System.Collections.Generic;
using GrapeCity.Enterprise.Analysis.Modeling.Abstractions;

namespace GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Models
{
    internal class RowBasedData
    {
        public IEntity Entity { get; set; }
        public IEnumerable<object[]> /*each row*/ Rows { get; set; }
        public IReadOnlyList<(string ColumnName, System.Type CsharpType, DbColumnLogicalDataType logicalDataType)> Columns{ get; set; }
    }
}
