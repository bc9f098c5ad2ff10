/*
 * Renames a Template schema change item called value according to the options type of the group
 * its index selects.
 */
using System;
using Newtonsoft.Json;
using Semver;

namespace GrapeCity.Enterprise.Dashboards.Plugin.Migration.Migrators;

public partial class V1_5_CN_To_V1_6 : DocumentMigratorBase
{
	private void UpdateKpiMatrixSparklineSchemaChangeItemItem(dynamic schemaChangeItem, dynamic groups)
	{
		if (schemaChangeItem?.content?.variant?.Value == "Template" &&
		    schemaChangeItem?.content?.name.Value == "value")
		{
			var index = schemaChangeItem?.index?.Value;
			// With no index there is no group to consult, so the item stays unchanged.
			if (index == null)
			{
				return;
			}

			var groupIndex = Convert.ToInt32(index);
			var groupType = groups[groupIndex]?.options?.type?.Value;
			// For example, type hbar gives hBar; any other or missing type leaves the name value.
			switch (groupType)
			{
				case "hbar":
					schemaChangeItem.content.name = "hBar";
					break;
				case "pareto":
					schemaChangeItem.content.name = "pareto";
					break;
			}
		}
	}
}
