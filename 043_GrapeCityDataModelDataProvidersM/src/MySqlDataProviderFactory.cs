/*
 * Supplies the MySQL pieces that the shared data-provider layer asks for: syntax, statistics and
 * schema providers, and the MySqlConnector ADO.NET factory.
 */
using System.Data.Common;
using MySqlConnector;
using GrapeCity.DataModel.SemanticModeling.RelationalModel;

#nullable enable

namespace GrapeCity.DataModel.DataProviders.MySQL
{
    public sealed class MySqlDataProviderFactory : DataProviderFactory
    {
        public override string Name => "MYSQL";

        public override SyntaxProvider CreateSyntaxProvider() => new MySqlSyntaxProvider();

        /// <summary>
        /// Each call builds a new syntax provider and hands it to the statistics provider.
        /// </summary>
        public override StatisticsProvider CreateStatisticsProvider() => new MySqlStatisticsProvider(CreateSyntaxProvider());

        public override SchemaProvider CreateSchemaProvider() => new MySqlSchemaProvider();

        public override DbProviderFactory CreateDbProviderFactory() => MySqlConnectorFactory.Instance;
    }
}
