using GrapeCity.Data.DataSource.Common.Abstraction.Wrappers;
using GrapeCity.Enterprise.Data.DataSource.Common.Parameter;
using GrapeCity.Enterprise.Data.DataSource.Common.Provider;
using GrapeCity.Enterprise.Data.DataSource.Salesforce.Internal;

namespace GrapeCity.Enterprise.Data.DataSource.Salesforce
{
    /// <summary>
    /// Provides a <see cref="System.Data.Common.DbCommand"/> for Salesforce.
    /// </summary>
    public class GcSalesforceCommand : DbCommandWrap<SalesforceConnectionImpl, SalesforceCommandImpl, GCDbParameter>
    {
        public GcSalesforceCommand()
        {
        }

        internal GcSalesforceCommand(GcSalesforceConnection connection) : base(connection)
        {
        }

        protected override bool NeedArrayParameterConversion => true;

        protected override ProviderInfoBase ProviderInfo => new SalesforceProviderInfo();

        protected override SalesforceCommandImpl CreateInnerCommand(SalesforceConnectionImpl connection)
        {
            return (SalesforceCommandImpl)connection.CreateCommand();
        }

        protected override GCDbParameter CreateInnerParameter(GCDbParameter genericParameter)
        {
            return genericParameter;
        }
    }
}
