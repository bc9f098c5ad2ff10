/*
 * Exposes a settable data source connection context to whoever holds the provider.
 */
namespace SemanticModelDataProvider.ModelDataProvider
{
    public interface IDataSourceConnectionProvider
    {
        IDataSourceConnectionContext DataSourceConnectionContext { get; set; }
    }
}
