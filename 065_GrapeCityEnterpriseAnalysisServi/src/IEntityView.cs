/*
 * Read-only view of a model entity: its attributes, its visibility and the entity parameters it
 * uses.
 */
using System.Collections.Generic;

namespace GrapeCity.Enterprise.AnalysisService.Facade
{
    public interface IEntityView
    {
        string Id { get; }
        string Name { get; }
        IReadOnlyList<IAttributeView> Attributes { get; }
        bool IsHidden { get; }
        IReadOnlyList<IEntityParameter> UsedEntityParameters { get; }
    }
}
