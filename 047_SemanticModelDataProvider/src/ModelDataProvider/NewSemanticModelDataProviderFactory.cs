using GrapeCity.SemanticModelDataProvider.Extensibility.Data;

namespace SemanticModelDataProvider.ModelDataProvider
{
    /// <summary>
    /// Creates connections that answer query text over a semantic model; the connection string
    /// names the model for the context's model resolver.
    /// </summary>
    public sealed class NewSemanticModelDataProviderFactory : IDataSourceConnectionProvider
    {
        public IDataSourceConnectionContext DataSourceConnectionContext { get; set; }

        public IDbConnection CreateConnection()
        {
            return new NewSemanticModelConnectionAdapter(DataSourceConnectionContext);
        }
    }
}
