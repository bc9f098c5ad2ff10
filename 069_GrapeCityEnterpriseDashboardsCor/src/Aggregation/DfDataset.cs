using GrapeCity.Enterprise.Data.Abstraction;

namespace GrapeCity.Enterprise.Dashboards.Core.Aggregation
{
    /// <summary>
    /// A dataset's indexed data (column-oriented table) under the dataset's id.
    /// </summary>
    public class DfDataset
    {
        public DfDataset(string id, ColumnOrientedTable data)
        {
            Id = id;
            Data = data;
        }

        public string Id { get; }

        public ColumnOrientedTable Data { get; }
    }
}
