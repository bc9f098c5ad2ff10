/*
 * Holds a string name together with a NEST aggregation container in two settable properties.
 */
using Nest;

namespace GrapeCity.Enterprise.Data.DataSource.Native.ElasticSearchDSL.Internal
{
    internal class AggregationContainerInfo
    {
        public string Name { get; set; }
        public IAggregationContainer AggregationContainer { get; set; }
        
    }
}
