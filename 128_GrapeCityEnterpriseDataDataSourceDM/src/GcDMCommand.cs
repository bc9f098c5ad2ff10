using Dm;
using GrapeCity.Data.DataSource.Common.Abstraction.Wrappers;
using GrapeCity.Enterprise.Data.DataSource.Common.Parameter;
using GrapeCity.Enterprise.Data.DataSource.Common.Provider;

namespace GrapeCity.Enterprise.Data.DataSource.DM
{
    public class GcDMCommand : DbCommandWrap<DmConnection, DmCommand, DmParameter>
    {
        public GcDMCommand()
        {
        }

        internal GcDMCommand(GcDMConnection connection) : base(connection)
        {
        }

        protected override bool NeedArrayParameterConversion => true;

        protected override ProviderInfoBase ProviderInfo => new DMProviderInfo();

        protected override DmCommand CreateInnerCommand(DmConnection connection) => (DmCommand)connection.CreateCommand();

        protected override DmParameter CreateInnerParameter(GCDbParameter genericParameter)
        {
            var parameter = (DmParameter)this.UnderlyingCommand.CreateParameter();
            // A leading '@' is removed before quoting, so "@id" and "id" give the same name.
            parameter.ParameterName = new DMProviderInfo().FuncQuoteParameter(genericParameter.ParameterName.TrimStart('@')).Item2;
            parameter.Value = genericParameter.Value;
            parameter.Direction = genericParameter.Direction;
            return parameter;
        }
    }
}
