/*
 * Wraps the internal ElasticSearchDSLCommand in the common DbCommandWrap. Queries run as native
 * DSL, and array parameters go through the base conversion. Inner commands come from the wrapped
 * connection, and generic parameters are passed through unchanged.
 */
using System.Data.Common;
using GrapeCity.Data.DataSource.Common.Abstraction.Wrappers;
using GrapeCity.Enterprise.Data.DataSource.Common.Parameter;
using GrapeCity.Enterprise.Data.DataSource.Common.Provider;
using GrapeCity.Enterprise.Data.DataSource.Native.ElasticSearchDSL.Internal;

namespace GrapeCity.Enterprise.Data.DataSource.Native.ElasticSearchDSL
{
    public class GcElasticSearchCommand : DbCommandWrap<ElasticSearchDSLConnection, ElasticSearchDSLCommand, GCDbParameter>
    {
        public GcElasticSearchCommand() { }

        /// <summary>
        /// Used by GcElasticSearchConnection so the command is bound to that connection's wrapper.
        /// </summary>
        internal GcElasticSearchCommand(GcElasticSearchConnection connection) : base(connection) { }

        public override bool IsNativeQuery => true;

        protected override bool NeedArrayParameterConversion => true;

        protected override ProviderInfoBase ProviderInfo => new ElasticSearchProviderInfo();

        protected override ElasticSearchDSLCommand CreateInnerCommand(ElasticSearchDSLConnection connection)
        {
            // The 'as' cast gives null if the connection returns a command of any other type.
            return connection.CreateCommand() as ElasticSearchDSLCommand;
        }

        protected override GCDbParameter CreateInnerParameter(GCDbParameter genericParameter)
        {
            // The inner command takes GCDbParameter directly, so the same instance is passed on.
            return genericParameter;
        }

        protected override DbDataReader ExecuteNativeQuery()
        {
            // Native queries go straight to the inner command's reader.
            return UnderlyingCommand.ExecuteReader();
        }
    }
}
