/*
 * Content of a data model: its entities, the relations between them, its calculated expressions
 * and an optional last update time.
 */
using System.Collections.Generic;

namespace GrapeCity.Enterprise.AnalysisService.Facade
{
    public interface IModelView
    {
        IReadOnlyList<IEntityView> Entities { get; }
        IReadOnlyList<IRelationView> Relations { get; }
        IReadOnlyList<ICalculatedExpressionView> CalculatedExpressions { get; }
        System.DateTime? LastUpdated { get; }
    }
}
