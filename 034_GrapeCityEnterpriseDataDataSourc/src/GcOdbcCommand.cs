/*
 * Wraps an ODBC command behind the shared command wrapper. The base class calls CreateInnerCommand
 * to build the OdbcCommand from the underlying connection, and CreateInnerParameter to turn each
 * generic parameter into an OdbcParameter named through the ODBC provider info.
 */
using GrapeCity.Data.DataSource.Common.Abstraction.Wrappers;
using GrapeCity.Enterprise.Data.DataSource.Common.Parameter;
using GrapeCity.Enterprise.Data.DataSource.Common.Provider;
using GrapeCity.Enterprise.Data.DataSource.ODBC.Internal;
using System.Data.Odbc;
using System.Diagnostics.CodeAnalysis;

namespace GrapeCity.Enterprise.Data.DataSource.ODBC
{
    /// <summary>
    /// 数据库操作对象
    /// </summary>
    public class GcOdbcCommand : DbCommandWrap<OdbcConnection, OdbcCommand, OdbcParameter>
    {
        public GcOdbcCommand() : base() { }

        /// <summary>
        /// GcOdbcConnection.CreateDbCommandWrap uses this constructor, so a command created from a
        /// connection is bound to that connection.
        /// </summary>
        internal GcOdbcCommand(GcOdbcConnection connection) : base(connection) { }

        protected override bool NeedArrayParameterConversion => true;

        protected override ProviderInfoBase ProviderInfo => new OdbcProviderInfo();

        [SuppressMessage("Minor Code Smell", "S3060:\"is\" should not be used with \"System.Data.Common.DbParameter\"", Justification = "<挂起>")]
        protected override OdbcCommand CreateInnerCommand(OdbcConnection connection)
            => connection.CreateCommand();

        [SuppressMessage("Minor Code Smell", "S3060:\"is\" should not be used with \"System.Data.Common.DbParameter\"", Justification = "<挂起>")]
        protected override OdbcParameter CreateInnerParameter(GCDbParameter genericParameter)
        {
            var innerParam = UnderlyingCommand.CreateParameter();
            // FuncQuoteParameter ignores its argument and returns ("?", null), so Item2 is null
            // and the parameter name is set to null; ODBC matches parameters to ? markers by
            // position, not by name.
            innerParam.ParameterName = new OdbcProviderInfo().FuncQuoteParameter(genericParameter.ParameterName.TrimStart('@')).Item2;
            innerParam.Value = genericParameter.Value;
            return innerParam;
        }
    }
}
