using System.Data;
using GrapeCity.Data.DataSource.Common.Abstraction.Wrappers;
using GrapeCity.Enterprise.Data.DataExtraction.Adapter.SqlServer.Internal;
using GrapeCity.Enterprise.Data.DataSource.Common.Parameter;
using GrapeCity.Enterprise.Data.DataSource.Common.Provider;
using GrapeCity.Enterprise.Data.DataSource.Common.Schema;

namespace GrapeCity.Enterprise.Data.DataExtraction.Adapter.SqlServer
{
    /// <summary>
    /// Reads data extracted into SQL Server, one schema per extracted version.
    /// </summary>
    [ProviderInfoAttribute(typeof(SqlServerAdapterProviderInfo))]
    public class GcSqlServerAdapterConnection : DbConnectionWrap<SqlServerAdapterConnectionImpl, SqlServerAdapterCommandImpl, GCDbParameter>, IGetUnifiedSchema
    {
        public GcSqlServerAdapterConnection() : base()
        {
        }

        public GcSqlServerAdapterConnection(string connectionString) : base(connectionString)
        {
        }

        protected override DbCommandWrap<SqlServerAdapterConnectionImpl, SqlServerAdapterCommandImpl, GCDbParameter>
            CreateDbCommandWrap() => new GcSqlServerAdapterCommand(this);

        protected override SqlServerAdapterConnectionImpl CreateInnerConnection() => new SqlServerAdapterConnectionImpl();

        protected override SqlServerAdapterConnectionImpl CreateInnerConnection(string connectionString) => new SqlServerAdapterConnectionImpl(connectionString);

        DataTable IGetUnifiedSchema.GetSchema() => this.GetSchema();

        DataTable IGetUnifiedSchema.GetSchema(string collectionName) => this.GetSchema(collectionName, null);

        DataTable IGetUnifiedSchema.GetSchema(string collectionName, string[] restrictionValues) => this.GetSchema(collectionName, restrictionValues);
    }
}
