/*
 * Public command for the MySQL adapter that delegates to a MysqlAdapterCommandImpl obtained from
 * the inner connection's CreateCommand. Generic GCDbParameter objects reach the inner command
 * unchanged, and array parameters are not converted.
 */
using GrapeCity.Data.DataSource.Common.Abstraction.Wrappers;
using GrapeCity.Enterprise.Data.DataSource.Common.Parameter;
using GrapeCity.Enterprise.Data.DataSource.Common.Provider;
using GrapeCity.Enterprise.Data.DataExtraction.Adapter.MySql.Internal;
using GrapeCity.Enterprise.Data.DataSource.MySql;

namespace GrapeCity.Enterprise.Data.DataExtraction.Adapter.MySql
{
	public class GcMySqlAdapterCommand: DbCommandWrap<MySqlAdapterConnectionImpl,MysqlAdapterCommandImpl,GCDbParameter>
	{
		public GcMySqlAdapterCommand() { }
		
		public GcMySqlAdapterCommand(GcMySqlAdapterConnection connection) : base(connection) { }

		protected override bool NeedArrayParameterConversion => false;

		protected override ProviderInfoBase ProviderInfo => new MySqlAdapterProviderInfo();

		/// <summary>
		/// The cast throws if the inner connection returns a command of any other type.
		/// </summary>
		protected override MysqlAdapterCommandImpl CreateInnerCommand(MySqlAdapterConnectionImpl connection)
			=> (MysqlAdapterCommandImpl)connection.CreateCommand();

		protected override GCDbParameter CreateInnerParameter(GCDbParameter genericParameter) => genericParameter;
	}
}
