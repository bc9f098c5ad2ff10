/*
 * The query part of a data set: data source references, command text and type, query parameters,
 * SQL parameter values and a join model. Clone deep copies each list element by element and clones
 * the join model.
 */
namespace GrapeCity.Enterprise.Data.Abstraction
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;

    [Serializable]
    public class DataSetQuery : ICloneable
    {
        public List<DataSetQuerySource> DataSources { get; set; }
            = new List<DataSetQuerySource>();

        public string CommandText { get; set; }
        public List<DataSetQueryParameter> QueryParameters { get; set; }
            = new List<DataSetQueryParameter>();
        /// <summary>
        /// Unlike DataSources and QueryParameters, this list has no initializer and may be null;
        /// Clone keeps null as null instead of substituting an empty list.
        /// </summary>
        public List<DataSetQueryValue> SqlParameters { get; set; }

        /// <summary>
        /// System.Data.CommandType, such as Text or StoredProcedure.
        /// </summary>
        public CommandType CommandType { get; set; }


        public TableJoinQuery CommandModel { get; set; }

        public virtual object Clone()
        {
            // DataSources and QueryParameters fall back to new empty lists when null;
            // SqlParameters and CommandModel stay null.
            var result = new DataSetQuery()
            {
                DataSources = DataSources?.Select(ds => ds.Clone()).Cast<DataSetQuerySource>().ToList() ?? new List<DataSetQuerySource>(),
                QueryParameters = QueryParameters?.Select(p => p.Clone()).Cast<DataSetQueryParameter>().ToList() ?? new List<DataSetQueryParameter>(),
                CommandText = CommandText,
                SqlParameters = SqlParameters?.Select(p => p.Clone()).Cast<DataSetQueryValue>().ToList(),
                CommandType = CommandType,
                CommandModel = (CommandModel?.Clone() as TableJoinQuery)
            };
            return result;
        }
    }
}
