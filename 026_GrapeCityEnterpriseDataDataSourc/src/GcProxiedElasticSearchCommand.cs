/*
 * Builds the inner ElasticSearch parameter for each generic parameter. It creates the parameter on
 * the wrapped command, copies the value and DbType, and gives it a bare name.
 */
using GrapeCity.Enterprise.Data.DataSource.Common.Parameter;
using GrapeCity.Enterprise.Data.DataSource.Common.Proxy;

namespace GrapeCity.Enterprise.Data.DataSource.Proxied.ElasticSearch
{
    public class GcProxiedElasticSearchCommand : ProxiedDbCommandWrap
    {
        public GcProxiedElasticSearchCommand()
        {

        }

        protected override bool NeedArrayParameterConversion => true;

        protected override GCDbParameter CreateInnerParameter(GCDbParameter genericParameter)
        {
            var command = UnderlyingCommand.CreateParameter();
            // TrimStart removes every leading '@', so "@@id" becomes "id". FuncQuoteParameter
            // hands that name back unchanged as quotedParameter, so the inner name is "id".
            command.ParameterName = new ProxiedElasticSearchProviderInfo().FuncQuoteParameter(genericParameter.ParameterName.TrimStart('@')).quotedParameter;
            command.Value = genericParameter.Value;
            command.DbType = genericParameter.DbType;
            return (GCDbParameter)command;
        }
    }
}
