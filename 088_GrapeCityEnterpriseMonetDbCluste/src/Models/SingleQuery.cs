/*
 * Describes one query to run for an entity: its SQL text, provider name, connection string and
 * named parameter values.
 */
using GrapeCity.Enterprise.Analysis.Modeling.Abstractions;

namespace GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Models
{
    internal class SingleQuery
    {
        public IEntity Entity { get; set; }
        public string Query { get; set; }
        public string ProviderName { get; set; }
        public string ConnectionString { get; set; }
        public (string Name, object Value)[] Parameters { get; set; }
    }
}
