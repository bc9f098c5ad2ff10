using System.Data.Common;
using System.Data.SQLite;
using GrapeCity.DataModel.SemanticModeling.RelationalModel;

namespace GrapeCity.DataModel.DataProviders.SQLite
{
    /// <summary>
    /// Represents a factory for creating providers for the SQLite database server.
    /// </summary>
    public class SQLiteDataProviderFactory : DataProviderFactory
    {
        /// <summary>
        /// Gets the name of the provider.
        /// </summary>
        public override string Name => "SQLITE";

        /// <summary>
        /// Creates a syntax provider.
        /// </summary>
        /// <returns>The created syntax provider.</returns>
        /// <remarks>
        /// This method is recalled whenever the method <see cref="DataProviderFactory.Create"/> is called.
        /// </remarks>
        public override SyntaxProvider CreateSyntaxProvider()
        {
            // A new syntax provider is built on every call, so callers never share one instance.
            return new SqLiteSyntaxProvider();
        }

        /// <summary>
        /// Creates a statistics provider.
        /// </summary>
        /// <returns>The created statistics provider.</returns>
        /// <remarks>
        /// This method is recalled whenever the method <see cref="DataProviderFactory.Create"/> is called.
        /// </remarks>
        public override StatisticsProvider CreateStatisticsProvider()
        {
            // The statistics provider gets its own fresh syntax provider rather than one shared
            // with the factory's caller.
            return new SQLiteStatisticsProvider(CreateSyntaxProvider());
        }

        /// <summary>
        /// Creates a schema provider.
        /// </summary>
        /// <returns>The created schema provider.</returns>
        /// <remarks>
        /// This method is recalled whenever the method <see cref="DataProviderFactory.Create"/> is called.
        /// </remarks>
        public override SchemaProvider CreateSchemaProvider()
        {
            // A new schema provider is returned on every call.
            return new SQLiteSchemaProvider();
        }

        /// <summary>
        /// Creates a <see cref="DbProviderFactory"/> object.
        /// </summary>
        /// <returns>
        /// The created database provider factory.
        /// </returns>
        public override DbProviderFactory CreateDbProviderFactory()
        {
            // Returns the library's shared singleton factory, so nothing is allocated here.
            return SQLiteFactory.Instance;
        }
    }
}
