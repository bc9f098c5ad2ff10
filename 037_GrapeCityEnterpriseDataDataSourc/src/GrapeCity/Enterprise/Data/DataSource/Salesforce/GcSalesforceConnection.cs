using System.Data;
using GrapeCity.Data.DataSource.Common.Abstraction.Wrappers;
using GrapeCity.Enterprise.Data.DataSource.Common.Parameter;
using GrapeCity.Enterprise.Data.DataSource.Common.Provider;
using GrapeCity.Enterprise.Data.DataSource.Common.Schema;
using GrapeCity.Enterprise.Data.DataSource.Salesforce.Internal;

namespace GrapeCity.Enterprise.Data.DataSource.Salesforce
{
    /// <summary>
    /// Provides a <see cref="System.Data.Common.DbConnection"/> for Salesforce: the user's objects
    /// are the tables, SQL is sent as SOQL.
    /// </summary>
    [ProviderInfoAttribute(typeof(SalesforceProviderInfo))]
    public class GcSalesforceConnection : DbConnectionWrap<SalesforceConnectionImpl, SalesforceCommandImpl, GCDbParameter>, IGetUnifiedSchema
    {
        public GcSalesforceConnection()
        {
        }

        public GcSalesforceConnection(string connectionString) : base(connectionString)
        {
        }

        protected override DbCommandWrap<SalesforceConnectionImpl, SalesforceCommandImpl, GCDbParameter> CreateDbCommandWrap()
        {
            return new GcSalesforceCommand(this);
        }

        protected override SalesforceConnectionImpl CreateInnerConnection()
        {
            return new SalesforceConnectionImpl();
        }

        protected override SalesforceConnectionImpl CreateInnerConnection(string connectionString)
        {
            return new SalesforceConnectionImpl(connectionString);
        }

        DataTable IGetUnifiedSchema.GetSchema() => ((IGetUnifiedSchema)this).GetSchema("tables");

        DataTable IGetUnifiedSchema.GetSchema(string collectionName) => ((IGetUnifiedSchema)this).GetSchema(collectionName, null);

        DataTable IGetUnifiedSchema.GetSchema(string collectionName, string[] restrictionValues) =>
            new CustomDataSourceSchemaUnifier().UnifySchema(this, collectionName, restrictionValues);
    }
}
