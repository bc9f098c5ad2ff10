using GrapeCity.DataModel.SemanticModeling.Data;
using GrapeCity.DataModel.SemanticModeling.ResolverInjection;

namespace GrapeCity.DataModel.SemanticModeling.Definition;

/// <summary>
/// A data source of a data source view: a provider name and its connection string.
/// </summary>
public abstract class DataSource
{
	private string? _connectionString;

	public string? Name { get; set; }

	public string? Description { get; set; }

	public string? Provider { get; set; }

	/// <summary>
	/// The connection string to connect with, passed through the registered runtime resolver.
	/// </summary>
	public string? ConnectionString
	{
		get
		{
			var resolver = RuntimeConnectionStringResolver.Resolver;
			return resolver != null && _connectionString != null ? resolver(_connectionString) : _connectionString;
		}
		set { _connectionString = value; }
	}

	/// <summary>
	/// The connection string as stored in the view.
	/// </summary>
	public string? UnresolvedConnectionString
	{
		get { return _connectionString; }
	}

	public Isolation Isolation { get; set; }

	public int QueryTimeout { get; set; }

	public int MaximumConnections { get; set; }

	public abstract IDbConnection CreateConnection();
}

public enum Isolation
{
	ReadCommitted,
	Snapshot
}

public class DataSourceCollection : List<DataSource>
{
	public DataSource? Find(string name)
	{
		return this.FirstOrDefault(d => d.Name == name);
	}
}
