/*
 * Creates a provider connection from a connection string and exposes its schema collections and
 * the provider's data-source parameter definitions. The connection is made once in the
 * constructor, opened on the first schema request, and closed and disposed in Dispose, which
 * swallows errors.
 */
using System.Data;
using System.Data.Common;
using GrapeCity.Enterprise.Data.DataSource.Common.Provider;
using GrapeCity.Enterprise.Data.DataSource.Common.Schema;
using GrapeCity.Enterprise.Data.DataSource.ProviderManager;

namespace GrapeCity.Enterprise.Data.DatasetManager;

public class SchemaHelper : IDisposable
{
    private DbConnection _connection;
    private readonly IProviderManager _providerMgr;
    private readonly string _providerName;

    public SchemaHelper(IProviderManager providerMgr, string providerName, string connectionString)
    {
        this._connection = providerMgr.CreateConnection(providerName, connectionString).Item1;
        _providerMgr = providerMgr;
        _providerName = providerName;
    }

    public DataTable GetUnifiedSchema(string collection) => GetUnifiedSchema(collection, null, null);

    public DataTable GetUnifiedSchema(string collection, string restrictedSchema, string restrictedTable)
    {
        return GetUnifiedSchemaImplement(_connection, collection, restrictedSchema, restrictedTable);
    }

    private DataTable GetUnifiedSchemaImplement(DbConnection con, string collection, string restrictedSchema,
        string restrictedTable)
    {
        // A null or empty collection name defaults to "tables".
        string collectionName = string.IsNullOrEmpty(collection) ? "tables" : collection;
        if (con.State != ConnectionState.Open)
        {
            con.Open();
        }

        // The provider's connection must implement IGetUnifiedSchema, otherwise this cast throws
        // InvalidCastException.
        var unifiedSchema = (IGetUnifiedSchema)con;
        // Restrictions are sent only when a schema or table is given, as four slots with empty
        // strings turned to null; schema "dbo" with table "" gives [null, "dbo", null, null].
        if (new[] { restrictedSchema, restrictedTable }.Any(r => !string.IsNullOrEmpty(r)))
        {
            var restrictions = new[] { null, restrictedSchema, restrictedTable, null }.Select(s => string.IsNullOrEmpty(s) ? null : s)
                .ToArray();
            return unifiedSchema.GetSchema(collectionName, restrictions);
        }

        return unifiedSchema.GetSchema(collectionName);
    }

    /// <summary>
    /// Returns the provider's data-source parameter definitions for this connection string, or an
    /// empty list when the provider reports it has none.
    /// </summary>
    public List<DataSourceParameterDefinition> GetUriParameters()
    {
        var providerInfo = _providerMgr.GetProviderInfo(_providerName);
        return providerInfo.FuncHasDataSourceParameters(_connection.ConnectionString)
            ? providerInfo.FuncGetDataSourceParameters(_connection.ConnectionString).ToList()
            : new List<DataSourceParameterDefinition>();
    }

    public void Dispose()
    {
        try
        {
            _connection?.Close();
            _connection?.Dispose();
        }
        catch
        {
        }
    }
}
