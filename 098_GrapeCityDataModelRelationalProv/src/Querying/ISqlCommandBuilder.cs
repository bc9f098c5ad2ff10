using System.Collections.Generic;
using GrapeCity.DataModel.RelationalProvider.Definition;
using GrapeCity.DataModel.SemanticModeling.Data;
using GrapeCity.DataModel.SemanticModeling.Extensibility.Generation;
using GrapeCity.DataModel.SemanticProvider.Extensibility;

namespace GrapeCity.DataModel.RelationalProvider.Querying
{
    /// <summary>
    /// A semantic command builder producing SQL, which can also build the query of SQL trees
    /// given directly and sample the tables it reads.
    /// </summary>
    internal interface ISqlCommandBuilder : ISemanticCommandBuilder
    {
        int? CommandTimeout { get; set; }

        QueryInfo BuildQuery(SqlTree[] sqlTrees);

        void ApplyTableSample(int count);
    }

    /// <summary>
    /// Reads the rows (or the schema) of one table of a data source view.
    /// </summary>
    internal interface ITableDataRetriever
    {
        IDataReader RetrieveTableData(Table table, IDictionary<string, object> parameterValues, GetDataBehavior behavior, int? timeout);
    }
}
