using System;
using GrapeCity.DataModel.SemanticModeling.Data;
using GrapeCity.DataModel.SemanticModeling.RelationalModel;

namespace GrapeCity.Enterprise.Server.Semantic.Core.Servicing
{
    /// <summary>
    /// Creates connections and syntax providers through the data providers registered in
    /// <see cref="DataProviderRegistry"/>.
    /// </summary>
    internal sealed class DbConnectionFactory : IDbConnectionFactory
    {
        public IDbConnection Create(string connectionString, string dataProvider = null)
        {
            return GetFactory(dataProvider).CreateConnection(connectionString);
        }

        public SyntaxProvider CreateSyntaxProvider(string dataProvider)
        {
            return GetFactory(dataProvider).CreateSyntaxProvider();
        }

        private static DataProviderFactory GetFactory(string dataProvider)
        {
            if (string.IsNullOrEmpty(dataProvider))
            {
                throw new ArgumentNullException("dataProvider");
            }
            return DataProviderRegistry.GetFactory(dataProvider);
        }
    }
}
