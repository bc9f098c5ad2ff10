using GrapeCity.Enterprise.Data.DataSource.Common.Proxy;
using GrapeCity.Enterprise.Data.DataSource.Common.Parameter;

namespace GrapeCity.Enterprise.Data.DataSource.Proxied.Db2;

public class GcProxiedDb2Command : ProxiedDbCommandWrap
{
    public GcProxiedDb2Command() { }

    protected override bool NeedArrayParameterConversion => true;

    protected override GCDbParameter CreateInnerParameter(GCDbParameter genericParameter)
    {
        var innerParameter = UnderlyingCommand.CreateParameter();
        innerParameter.ParameterName = new ProxiedDb2ProviderInfo().FuncQuoteParameter(genericParameter.ParameterName.TrimStart('@')).Item2;
        innerParameter.Value = genericParameter.Value;
        innerParameter.DbType = genericParameter.DbType;
        return (GCDbParameter)innerParameter;
    }
}
