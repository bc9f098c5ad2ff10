/*
 * Presents a DataSourceViewModel as a GraphQL object type. Most fields copy one property of the
 * view model. The parameters field is computed on each request: it takes IProviderManager from the
 * query context's services, looks up the provider's info and asks it about the decoded connection
 * string. Mapping configurations are nested as a list rendered by TableMappingInfoGraphType.
 */
using System.Linq;
using GraphQL.Types;
using Microsoft.Extensions.DependencyInjection;
using Grapecity.Enterprise.Server;
using Grapecity.Enterprise.Server.GraphQL;
using GrapeCity.Enterprise.Data.DataSource.ProviderManager;


namespace Grapecity.Enterprise.Server.Dataset;

public class DataSourceGraphType : ObjectGraphType<DataSourceViewModel>
{
    public DataSourceGraphType()
    {
        // Without this, the schema name would be derived from the class name. Setting it fixes
        // DataSourceGraphType as the name clients see.
        Name = "DataSourceGraphType";

        Field<StringGraphType>(
            "id",
            "Datasource id",
            resolve: x => x.Source.Id);

        Field<StringGraphType>(
            "name",
            "Datasource name",
            resolve: x => x.Source.Name);

        Field<StringGraphType>(
            "provider",
            "Datasource provider name",
            resolve: x => x.Source.Provider);

        // The connection string is returned as stored. Only the parameters resolver below decodes
        // it with TryDecode before use.
        Field<StringGraphType>(
            "connectionString",
            "Datasource connection string",
            resolve: x => x.Source.ConnectionString);

        Field<BooleanGraphType>(
            "useAdvancedConfig",
            "Datasource use advanced config",
            resolve: x => x.Source.UseAdvancedConfig);


        Field<StringGraphType>(
            "filename",
            "Datasource filename",
            resolve: x => x.Source.FileName);

        Field<BooleanGraphType>(
            "useMultiTenant",
            "Datasource uses multi-tenant connection string",
            resolve: x => x.Source.UseMultiTenant);


        Field<BooleanGraphType>(
            "useUserContext",
            "Datasource uses user-context connection string",
            resolve: x => x.Source.UseUserContext);

        Field<BooleanGraphType>(
            "allowProcedure",
            "Datasource support store procedure",
            resolve: x => x.Source.AllowProcedure);

        Field<BooleanGraphType>(
            "supportNativeQuery",
            "Datasource support native query",
            resolve: x => x.Source.SupportNativeQuery);

        Field<BooleanGraphType>(
            "isExtraced",
            "The data is extracted from the file or web api, for example, CSV file.",
            resolve: x => x.Source.IsExtracted);

        Field<ListGraphType<DataSourceParameterGraphType>>(
            "parameters",
            "Datasource parameters (e.g. Uri parameter on JSON datasource)",
            resolve: x =>
            {
                // The provider manager is resolved from the request's service provider on each
                // call. GetRequiredService throws if IProviderManager is not registered, which
                // fails this field.
                var providerManager = x.GetQueryContext().Services.GetRequiredService<IProviderManager>();
                // Provider info is looked up by the same provider name string that the provider
                // field returns.
                var providerInfo = providerManager.GetProviderInfo(x.Source.Provider);
                // Both provider delegates receive the decoded connection string, not the stored
                // form. This check decides whether the provider can supply parameters for this
                // particular connection.
                if (providerInfo.FuncHasDataSourceParameters(x.Source.ConnectionString.TryDecode()))
                 {
                    return providerInfo.FuncGetDataSourceParameters(x.Source.ConnectionString.TryDecode());
                }
                else
                {
                    // When the provider has no parameters, the field gets an empty sequence, so
                    // clients receive an empty list on this branch rather than null.
                    return Enumerable.Empty<GrapeCity.Enterprise.Data.DataSource.Common.Provider.DataSourceParameterDefinition>();
                }
            });
        // MappingConfigs is passed through unchanged, and each entry is rendered by
        // TableMappingInfoGraphType.
        Field<ListGraphType<TableMappingInfoGraphType>>(
            "mappingConfigs",
            "Datasource with name mapping configuration",
            resolve: x => x.Source.MappingConfigs);

    }
}
