using GrapeCity.DataModel.SemanticModeling.Definition;

namespace GrapeCity.DataModel.RelationalProvider.Generation.SemanticModelTools
{
	/// <summary>
	/// This tool identifes the lookup entities in the SemanticModel. At this time, the criteria to consider
	/// the entity as lookup:
	/// <list type="bullet">
	/// <item>Only one displayable/non hidden attribute, assuming the other attributes are either key or FK.</item>
	/// </list>
	/// </summary>
    public class LookupFinder : EntityTool
    {
        protected override void Run(Entity entity)
        {
			// An entity counts as a lookup only when it has exactly one non hidden attribute.
			if (entity.Attributes.Count(attribute => !attribute.Hidden) == 1)
			{
				entity.IsLookup = true;
			}
		}

		protected override void OnRunCompleted(Entity entity)
		{
			// Promotion needs IsLookup set on related entities, so it runs in OnRunCompleted after
			// every matching entity's Run.
			foreach (var role in entity.Roles)
			{
				if (role.RelatedEntity.IsLookup)
				{
					role.PromoteLookup = true;
				}
			}
		}
    }
}
