/*
 * Wraps a proxied GBase8s command, reporting that array parameters need conversion and copying
 * each generic parameter onto one made by the underlying command.
 */
using GrapeCity.Enterprise.Data.DataSource.Common.Proxy;
using GrapeCity.Enterprise.Data.DataSource.Common.Parameter;

namespace GrapeCity.Enterprise.Data.DataSource.Proxied.GBase8s;

public class GcProxiedGBase8sCommand : ProxiedDbCommandWrap
{
    public GcProxiedGBase8sCommand() { }

    protected override bool NeedArrayParameterConversion => true;

    protected override GCDbParameter CreateInnerParameter(GCDbParameter genericParameter)
    {
        var innerParameter = UnderlyingCommand.CreateParameter();
        // Item2 is the bare name, so "@id" ends up as "id" here.
        innerParameter.ParameterName = new ProxiedGBase8sProviderInfo().FuncQuoteParameter(genericParameter.ParameterName.TrimStart('@')).Item2;
        innerParameter.Value = genericParameter.Value;
        innerParameter.DbType = genericParameter.DbType;
        return (GCDbParameter)innerParameter;
    }
}
