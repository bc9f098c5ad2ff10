/*
 * Request carrying a full dataset document and the parameter values to query it with.
 */
using GrapeCity.Enterprise.Data.Abstraction;
using System.Collections.Generic;
namespace Grapecity.Enterprise.Server.Dataset
{
    public class QueryEmbedDatasetModel
    {
        public DataSetDocument Dataset { get; set; }

        public List<DatasetParameterValue> Parameters { get; set; }
    }
}
