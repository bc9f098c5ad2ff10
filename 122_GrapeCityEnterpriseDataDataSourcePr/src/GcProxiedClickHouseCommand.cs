using GrapeCity.Enterprise.Data.DataSource.Common.Proxy;
using GrapeCity.Enterprise.Data.DataSource.Common.Parameter;

namespace GrapeCity.Enterprise.Data.DataSource.Proxied.ClickHouse;

public class GcProxiedClickHouseCommand : ProxiedDbCommandWrap
{
    public GcProxiedClickHouseCommand() { }

    protected override bool NeedArrayParameterConversion => true;

    protected override GCDbParameter CreateInnerParameter(GCDbParameter genericParameter)
    {
        var innerParameter = UnderlyingCommand.CreateParameter();
        innerParameter.ParameterName = new ProxiedClickHouseProviderInfo().FuncQuoteParameter(genericParameter.ParameterName.TrimStart('@')).Item2;
        innerParameter.Value = genericParameter.Value;
        innerParameter.DbType = genericParameter.DbType;
        return (GCDbParameter)innerParameter;
    }
}
