/*
 * Adjusts each column-bound attribute from its column's statistics. It finds the attribute's
 * column through the entity's table in the relational data source view. The uniqueness score then
 * decides contextual naming and grouping, and the UniqueValueCount statistic picks a value
 * selection style. Attributes without a binding are left unchanged.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using GrapeCity.DataModel.SemanticModeling.Definition;
using GrapeCity.DataModel.RelationalProvider.Definition;
using Attribute = GrapeCity.DataModel.SemanticModeling.Definition.Attribute;

namespace GrapeCity.DataModel.RelationalProvider.Generation.SemanticModelTools
{
	/// <summary>
	/// This tool takes care of the following:
	/// <list type="bullet">
	/// <item>Contextual naming</item>
	/// <item>Discourage grouping</item>
	/// <item>Value Selection</item>
	/// </list>
	/// </summary>
	public class AttributeUniquenessAnalyzer : AttributeTool
	{
		private readonly ColumnUniquenessScorer _scorer = new ColumnUniquenessScorer();
		protected override void Run(Attribute attribute)
		{
			Entity entity = attribute.Entity;
			Table table = ((RelationalDataSourceView)entity.SemanticModel.DataSourceView).Tables.Find(entity.Binding.Name );
			if (attribute.Binding == null)
			{
				return;
			}
			Column column = table.Columns.Find(attribute.Binding.Name );

			const int ContextNameScore = 80;
			// Only scores strictly above 80 mark the attribute as value-like and discourage
			// grouping on it; a score of exactly 80 leaves both properties as they were.
			if (_scorer.Score(attribute, column) > ContextNameScore)
			{
				attribute.ContextualName = AttributeContextualName.Value;
				attribute.DiscourageGrouping = true;
			}
			object uniqueValueCount;
			if (column.StatisticalProperties.TryGetValue("UniqueValueCount", out uniqueValueCount))
			{
				const int ValueSelectionListLimit = 200;
				const int ValueSelectionComboLimit = 1000;
				var uniqueCount = Convert.ToInt32(uniqueValueCount, CultureInfo.InvariantCulture);
				// Example: a string column with 150 unique values gets List, 600 gets Combo, and 0
				// or 1000 gets None; numeric types always get None, whatever the count.
				attribute.ValueSelection = IsDataTypeNumeric(attribute.DataType) ? ValueSelection.None
					: uniqueCount > 0 && uniqueCount < ValueSelectionComboLimit ? uniqueCount < ValueSelectionListLimit ? ValueSelection.List : ValueSelection.Combo
					: ValueSelection.None;
			}
		}

		private static bool IsDataTypeNumeric(DataType dataType)
		{
			return dataType == DataType.Int64 || dataType == DataType.Double || dataType == DataType.Decimal;
		}
	}
}
