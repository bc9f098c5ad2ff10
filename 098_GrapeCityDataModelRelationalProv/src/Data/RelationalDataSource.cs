using GrapeCity.DataModel.SemanticModeling.Data;
using GrapeCity.DataModel.SemanticModeling.Definition;
using GrapeCity.DataModel.SemanticModeling.RelationalModel;

namespace GrapeCity.DataModel.RelationalProvider.Data
{
    /// <summary>
    /// A relational data source: the registered data provider it connects through.
    /// </summary>
    public class RelationalDataSource : DataSource
    {
        public override IDbConnection CreateConnection()
        {
            return DataProviderRegistry.GetFactory(Provider).CreateConnection(ConnectionString);
        }
    }
}
