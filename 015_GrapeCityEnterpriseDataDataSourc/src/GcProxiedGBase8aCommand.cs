/*
 * Adapts generic parameters for a GBase8a command reached through a proxy. Each parameter is
 * rebuilt on the underlying command with its value and DbType, and its name comes from
 * ProxiedGBase8aProviderInfo's quoting rule.
 */
using GrapeCity.Enterprise.Data.DataSource.Common.Parameter;
using GrapeCity.Enterprise.Data.DataSource.Common.Proxy;
using GrapeCity.Enterprise.Data.DataSource.Common.Provider;
using System.Data.Common;

namespace GrapeCity.Enterprise.Data.DataSource.Proxied.GBase8a
{
    public class GcProxiedGBase8aCommand : ProxiedDbCommandWrap
    {
        public GcProxiedGBase8aCommand() { }

        protected override bool NeedArrayParameterConversion => true;

        protected override GCDbParameter CreateInnerParameter(GCDbParameter genericParameter)
        {
            var parameter = UnderlyingCommand!.CreateParameter();
            // Any leading '@' is stripped, and Item2 of the quote pair is the bare name, so "@id"
            // becomes "id".
            parameter.ParameterName = new ProxiedGBase8aProviderInfo().FuncQuoteParameter(genericParameter.ParameterName.TrimStart('@')).Item2;
            parameter.Value = genericParameter.Value;
            parameter.DbType = genericParameter.DbType;
            // The cast throws InvalidCastException if the underlying command's parameter is not a
            // GCDbParameter.
            return (GCDbParameter)parameter;
        }
    }
}
