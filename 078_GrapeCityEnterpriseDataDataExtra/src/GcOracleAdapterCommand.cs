/*
 * Exposes the adapter's command through the generic command wrapper, binding it to the adapter
 * connection and command implementation types with GCDbParameter as the parameter type. The inner
 * command comes from the wrapped connection's CreateCommand. Parameters pass through to it
 * unchanged, and array parameter conversion is turned off.
 */
using GrapeCity.Data.DataSource.Common.Abstraction.Wrappers;
using GrapeCity.Enterprise.Data.DataExtraction.Adapter.Oracle.Internal;
using GrapeCity.Enterprise.Data.DataSource.Common.Parameter;
using GrapeCity.Enterprise.Data.DataSource.Common.Provider;
using GrapeCity.Enterprise.Data.DataSource.Oracle;

namespace GrapeCity.Enterprise.Data.DataExtraction.Adapter.Oracle
{
    public class GcOracleAdapterCommand :
    DbCommandWrap<
    OracleAdapterConnectionImpl,
    OracleAdapterCommandImpl,
    GCDbParameter>
    {
         /// <summary>
        /// 初始化GcOracleAdapterCommand类的新实例
        /// </summary>
        public GcOracleAdapterCommand()
        {
        }

        ///<inheritdoc cref="GcOracleCommand.GcOracleCommand(GrapeCity.Enterprise.Data.DataSource.Oracle.GcOracleConnection)"/>
        public GcOracleAdapterCommand(GcOracleAdapterConnection connection)
            : base(connection)
        {
        }
        
       /// <summary>
       /// Returning false opts this command out of the base wrapper's array parameter conversion.
       /// </summary>
       protected override bool NeedArrayParameterConversion => false;
        /// <summary>
        /// A new provider info object is built each time the property is read.
        /// </summary>
        protected override ProviderInfoBase ProviderInfo => new OracleAdapterProviderInfo();

        /// <summary>
        /// The cast holds because the adapter connection's CreateDbCommand, which ADO.NET
        /// CreateCommand calls, returns an OracleAdapterCommandImpl bound to that connection.
        /// </summary>
        protected override OracleAdapterCommandImpl CreateInnerCommand(
                    OracleAdapterConnectionImpl connection)
                            => (OracleAdapterCommandImpl)connection.CreateCommand();

        protected override GCDbParameter CreateInnerParameter(
                        GCDbParameter genericParameter)
                                => genericParameter;
    }
}
