/*
 * Wraps a mutable list of entity parameters, which starts empty so callers can add entries without
 * creating it first.
 */
using GrapeCity.Enterprise.Analysis.Modeling.Abstractions;
using System.Collections.Generic;

namespace GrapeCity.Enterprise.Analysis.Modeling.Internal
{
    internal sealed class EntityParameterCollection : IEntityParameterCollection
    {
        public List<IEntityParameter> EntityParameters { get; set; } = new List<IEntityParameter>();
    }
}
