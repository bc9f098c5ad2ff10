/*
 * Picks how instances of each entity are chosen, using the RowCount statistic of the entity's
 * bound table, so that smaller tables get richer pickers. When the table has no RowCount entry,
 * InstanceSelection keeps its existing value.
 */
using System;
using System.Collections.Generic;
using GrapeCity.DataModel.RelationalProvider.Definition;
using GrapeCity.DataModel.SemanticModeling.Definition;

namespace GrapeCity.DataModel.RelationalProvider.Generation.SemanticModelTools
{
	/// <summary>
	/// This tool sets the entity.InstanceSelection based on the "RowCount" property of the Table.
	/// </summary>
	public class EntityStatisticsAnalyzer : EntityTool
    {
        protected override void Run(Entity entity)
        {
			Table table = ((RelationalDataSourceView)entity.SemanticModel.DataSourceView).Tables.Find(entity.Binding.Name );
			object rowCountObj;
            if (table.StatisticalProperties.TryGetValue("RowCount", out rowCountObj))
			{
				var rowCount = Convert.ToUInt64(rowCountObj);
				const int DropDownListLimit = 100;
				const int AutoCompleteLimit = 500;
				const int TypeInLimit = 5000; 
				// Each limit is an exclusive upper bound: 99 rows give List, 100 to 499 give
				// SuggestOnly, 500 to 4999 give Typing, and 5000 or more give AsTopItem.
				entity.InstanceSelection = rowCount < DropDownListLimit ? InstanceSelectionType.List 
					: rowCount < AutoCompleteLimit ? InstanceSelectionType.SuggestOnly
					: rowCount < TypeInLimit ? InstanceSelectionType.Typing
					: InstanceSelectionType.AsTopItem;
			}        
        }
    }
}
