namespace GrapeCity.DataModel.SemanticModeling.Definition;

/// <summary>
/// The view of the data sources a model is bound to; each provider has its own kind.
/// </summary>
public abstract class DataSourceView
{
	protected DataSourceView()
	{
		DataSources = new DataSourceCollection();
	}

	public string? Name { get; set; }

	/// <summary>
	/// The name of the provider whose reader and writer handle this view.
	/// </summary>
	public abstract string Provider { get; }

	public DataSourceCollection DataSources { get; }
}

