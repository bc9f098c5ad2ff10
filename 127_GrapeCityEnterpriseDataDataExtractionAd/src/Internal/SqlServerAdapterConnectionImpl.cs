using System.Data.Common;
using Belrovan.Data.Extraction.Adapter.Base;
using GrapeCity.Enterprise.Data.DataSource.SqlServer;

namespace GrapeCity.Enterprise.Data.DataExtraction.Adapter.SqlServer.Internal
{
    public class SqlServerAdapterConnectionImpl : AdapterConnectionBase<SqlServerAdapterConnectionImpl>
    {
        public SqlServerAdapterConnectionImpl() : base()
        {
        }

        public SqlServerAdapterConnectionImpl(string connectionString) : base(connectionString)
        {
        }

        protected override DbConnection CreateInnerConnection(string connectionString)
        {
            if (string.IsNullOrEmpty(connectionString))
                return new GcSqlConnection();
            return new GcSqlConnection(connectionString);
        }

        protected override DbCommand CreateDbCommand() => new SqlServerAdapterCommandImpl(this);
    }
}
