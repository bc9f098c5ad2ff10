namespace SemanticModelDataProvider.ModelDataProvider
{
    /// <summary>
    /// The services (model resolver, user context, query options, logging) a host hands to the
    /// semantic connections it opens.
    /// </summary>
    public interface IDataSourceConnectionContext : GrapeCity.DataModel.SemanticModeling.Extensibility.IServiceProvider
    {
    }
}
