using System.Data.Common;

namespace GrapeCity.Enterprise.AnalysisModel.Provider.Facade
{
    /// <summary>
    /// Opens connections to customer data sources by provider name.
    /// </summary>
    public interface IDataSourceBridge
    {
        DbConnection CreateConnection(string provider, string connectionString);
    }
}
