/*
 * Flattens a data source parameter view into a plain object by copying the definition's name,
 * default value and data type, along with the tables that reference the parameter.
 */
using GrapeCity.Enterprise.Data.DataSource.Common.Provider;

namespace Grapecity.Enterprise.Server.Dataset
{
	public class DataSourceParameterDefinitionEx
	{
		public string Name { get; set; }

		public string DefaultValue { get; set; }

		public string DataType { get; set; }

		public string[] UsedByTables { get; set; }

		public DataSourceParameterDefinitionEx(DataSourceParameterView datasourceParameter)
		{
			Name = datasourceParameter.Definition.Name;
			DefaultValue = datasourceParameter.Definition.DefaultValue;
			DataType = datasourceParameter.Definition.DataType;
			UsedByTables = datasourceParameter.ReferencingTables;
		}
	}
}
