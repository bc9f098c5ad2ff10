using System.Collections.Generic;
using System.Data;
using System.Data.Common;

namespace GrapeCity.Enterprise.AnalysisModel.Provider.Facade
{
    /// <summary>
    /// Opens connections to customer data sources by provider name, lists their schema and runs
    /// preview queries against them.
    /// </summary>
    public interface IDataSourceBridge
    {
        DbConnection CreateConnection(string provider, string connectionString);

        DbConnection CreateLocalEntityConnection(string provider, string connectionString);

        void TestConnection(string provider, string connectionString);

        IReadOnlyList<string> ListDatabases(string provider, string connectionString);

        DataTable ListTables(string provider, string connectionString);

        DataTable ListViews(string provider, string connectionString);

        DataTable ListColumns(string provider, string connectionString, (string schema, string table)[] restrictions = null);

        DataTable ListForeignKeys(string provider, string connectionString, (string schema, string table)[] restrictions = null);

        /// <summary>
        /// Runs sql and reads at most nextMountRows rows; -1 reads the columns only.
        /// </summary>
        IPreviewResult PreviewBySQL(string provider, string connectionString, string sql, int? nextMountRows, bool tryTakeExtraRow = false, IList<(string name, object value, bool isDate)> parameters = null);

        DbParameter MarkCommandParameterIsDate(DbParameter commandParameter);

        /// <summary>
        /// The parameters each entity of the data source declares, keyed by entity name.
        /// </summary>
        IReadOnlyDictionary<string, IReadOnlyList<IEntityParameter>> GetEntityParameters(string provider, string connectionString);
    }
}
