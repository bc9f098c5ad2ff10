using GrapeCity.DataModel.RelationalProvider.Definition;
using GrapeCity.DataModel.SemanticModeling.Definition;
using Attribute = GrapeCity.DataModel.SemanticModeling.Definition.Attribute;

namespace GrapeCity.DataModel.RelationalProvider.Generation.SemanticModelTools
{
	/// <summary>
	/// This tool creates hidden attributes for all the columns which are not mapped to any attribute.
	/// </summary>
	public sealed class HiddenAttributeGenerator : EntityTool
	{
		protected override void Run(Entity entity)
		{
			Table table = ((RelationalDataSourceView)entity.SemanticModel.DataSourceView).Tables.Find(entity.Binding.Name );

			// Created attributes are hidden, and columns whose name is already used by a field are
			// skipped instead of duplicated.
			foreach (var column in table.GetExcludedColumns())
			{
				Attribute attributes = AttributeGenerator.CreateAttribute(column, column.FriendlyName, true );
				attributes.Hidden = true;
                if (!entity.Fields.Contains(attributes.Name))
                {
                    entity.Fields.Add(attributes);
                }
			}
		}
	}
}
