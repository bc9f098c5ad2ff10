using System.Linq;
using GrapeCity.DataModel.RelationalProvider.Generation.SemanticModelTools;
using GrapeCity.DataModel.SemanticModeling.Definition;

namespace Grapecity.Enterprise.Server.Dataset
{
    /// <summary>
    /// Finds the link tables of many-to-many relations: an entity with no attribute of its own (its
    /// columns are all keys of its relations) whose roles lead to exactly two other entities. Such an
    /// entity only joins the two, so it is hidden from the model's users.
    /// </summary>
    public class ManyToManyTableFinder : EntityTool
    {
        protected override void Run(Entity entity)
        {
            if (entity.Attributes.Count == 0 && entity.Roles.Count == 2 &&
                entity.Roles.Select(r => r.RelatedEntity).Distinct().Count(e => e != null && e != entity) == 2)
            {
                entity.Hidden = true;
            }
        }
    }
}
