/*
 * Turns generic parameters into the wrapped Hive command's own parameter objects for proxied Hive
 * queries, copying value and type. It also switches on array parameter conversion. Names are
 * written without the "@" prefix, the form Hive SQL uses.
 */
using System.Data.Common;
using GrapeCity.Enterprise.Data.DataSource.Common.Parameter;
using GrapeCity.Data.DataSource.Common.Abstraction.Exceptions;
using GrapeCity.Enterprise.Data.DataSource.Common.Proxy;

namespace GrapeCity.Enterprise.Data.DataSource.Proxied.Hive
{
    public class GcProxiedHiveCommand : ProxiedDbCommandWrap
    {
        public GcProxiedHiveCommand() : base() { }

        protected override bool NeedArrayParameterConversion=>true;

        protected override GCDbParameter CreateInnerParameter(GCDbParameter genericParameter)
        {
            var originalParameter = UnderlyingCommand.CreateParameter();
            // Traced for "@id": TrimStart gives "id", and the quote function returns ("@id",
            // "id"). Item2 picks the bare "id", the name as it appears in SQL.
            originalParameter.ParameterName = new ProxiedHiveProviderInfo().FuncQuoteParameter(genericParameter.ParameterName.TrimStart('@')).Item2;
            originalParameter.Value = genericParameter.Value;
            originalParameter.DbType = genericParameter.DbType;
            return (GCDbParameter)originalParameter;
        }

    }
}
