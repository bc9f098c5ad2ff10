/*
 * A provider factory creates connections and command builders for a data source view, and a
 * builder then produces an IDbCommand through BuildCommand.
 */
using GrapeCity.DataModel.SemanticModeling.Data;

namespace GrapeCity.DataModel.SemanticModeling.Extensibility;

public interface IDbCommandBuilder
{
	#region Methods
	IDbCommand BuildCommand();
	#endregion
}

public interface IDbProviderFactory
{
	#region Methods
	IDbConnection CreateConnection(Definition.DataSourceView dataSourceView);
	IDbCommandBuilder CreateCommandBuilder(IServiceProvider serviceProvider, Definition.DataSourceView dataSourceView);
	#endregion
}
