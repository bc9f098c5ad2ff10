using GrapeCity.DataModel.SemanticModeling.Data;
using GrapeCity.DataModel.SemanticModeling.Definition;
using GrapeCity.DataModel.SemanticModeling.Extensibility.Generation;

namespace GrapeCity.DataModel.SemanticModeling.Extensibility.Generation;

/// <summary>
/// Generation plug-in. Tools are held in a mutable collection, and names is params, so it may be
/// empty.
/// </summary>
public interface IDataSourceViewGenerator
{
	ICollection<IDataSourceViewGeneratorTool> Tools { get; }
	int? CommandTimeout { get; set; }
	DataSourceView Generate(DataSource dataSource, params string[] names);
	DataSourceView Regenerate(DataSourceView dataSourceView, params string[] names);
	DataSourceView GenerateUnits(DataSourceView dataSourceView, IEnumerable<IDataSourceViewUnitDescription> unitDescriptions);

}
/// <summary>
/// GetData returns a disposable reader; the second overload adds a nullable timeout.
/// </summary>
public interface IDataSourceViewUnitDescription
{
	string DataSource { get; }
	IDataReader GetData(DataSourceView dataSourceView, GetDataBehavior behavior);
	IDataReader GetData(DataSourceView dataSourceView, GetDataBehavior behavior, int? timeout);
}

public interface IDataSourceViewGeneratorTool
{
	void Run(DataSourceView dataSourceView);
}
/// <summary>
/// What reading a unit's data returns: its columns only (Schema), or its rows too (Default). The
/// other names are the ones callers use for the same two kinds.
/// </summary>
public enum GetDataBehavior
{
	Schema,
	Default,
	SchemaOnly = Schema,
	FillSchema = Schema,
	NoData = Schema,
	FillData = Default,
	Sample = Default,
	Preview = Default,
	Execute = Default,
	None = Default
}
