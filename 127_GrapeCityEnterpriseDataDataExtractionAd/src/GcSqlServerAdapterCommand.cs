using GrapeCity.Data.DataSource.Common.Abstraction.Wrappers;
using GrapeCity.Enterprise.Data.DataExtraction.Adapter.SqlServer.Internal;
using GrapeCity.Enterprise.Data.DataSource.Common.Parameter;
using GrapeCity.Enterprise.Data.DataSource.Common.Provider;

namespace GrapeCity.Enterprise.Data.DataExtraction.Adapter.SqlServer
{
    public class GcSqlServerAdapterCommand : DbCommandWrap<SqlServerAdapterConnectionImpl, SqlServerAdapterCommandImpl, GCDbParameter>
    {
        public GcSqlServerAdapterCommand() : base()
        {
        }

        public GcSqlServerAdapterCommand(GcSqlServerAdapterConnection connection) : base(connection)
        {
        }

        protected override bool NeedArrayParameterConversion => false;

        protected override ProviderInfoBase ProviderInfo => new SqlServerAdapterProviderInfo();

        protected override SqlServerAdapterCommandImpl CreateInnerCommand(SqlServerAdapterConnectionImpl connection) => (SqlServerAdapterCommandImpl)connection.CreateCommand();

        protected override GCDbParameter CreateInnerParameter(GCDbParameter genericParameter) => genericParameter;
    }
}
