using System;
using GrapeCity.DataModel.SemanticModeling.Definition;
using Attribute = GrapeCity.DataModel.SemanticModeling.Definition.Attribute;

namespace GrapeCity.DataModel.RelationalProvider.Generation.SemanticModelTools
{
	/// <summary>
	/// This tool adds the aggregation functions (count) to entities.
	/// It inserts an attribute named "#" followed by the entity's collection name,
	/// which counts the entity instances, and makes it a default aggregate attribute.
	/// </summary>
    public class EntityAggregateGenerator : EntityTool
    {
		protected override void Run(Entity entity)
		{
			foreach (var attribute in GenerateAggregateAttributes(entity))
			{
				// Inserting at index 0 puts the count attribute first among the entity's fields.
				entity.Fields.Insert(0, attribute);
				entity.DefaultAggregateAttributes.Add(new AttributeReference(attribute));
			}
		}

		private static Attribute[] GenerateAggregateAttributes(Entity entity)
		{
			var count = new FunctionNode("Count");
			count.Arguments.Add(new Expression() { Node = new EntityReferenceNode(entity) });
			var expression = new Expression() { Node = count };
			var attrs = new Attribute[] {
					new Attribute("#" + entity.CollectionName) {
						Binding = null,
						Hidden = false,
						DataType = DataType.Int64,
						Nullable = false,
						Expression = expression,
						IsAggregate = true,
						IsFilter = false,
						OmitSecurityFilters = false,
						SortDirection = SortDirection.None,
						Width = 8,
						Alignment = Alignment.Near,
						Format = "n0",
						DiscourageGrouping = false,
						EnableDrillthrough = true,
						ContextualName = AttributeContextualName.Default,
						DefaultAggregateAttribute = null,
						DataCulture = null,
						Description = string.Empty,
						ValueSelection = ValueSelection.None
					}
			};

			return attrs;
		}
    }
}
