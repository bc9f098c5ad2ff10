/*
 * Pairs an entity id with an attribute id to record one incremental entity entry.
 */
using GrapeCity.Enterprise.Analysis.Modeling.Abstractions;

namespace GrapeCity.Enterprise.Analysis.Modeling.Internal
{
    internal sealed class IncrementalEntity : IIncrementalEntity
    {
        public string EntityId { get; set; }
        public string AttributeId { get; set; }
    }

}
