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

        /// <summary>
        /// A copy with the same settings, whose connection string can be changed apart.
        /// </summary>
        public RelationalDataSource Clone()
        {
            return (RelationalDataSource)MemberwiseClone();
        }
    }
}
