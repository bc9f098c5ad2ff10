using Grapecity.Enterprise.Server.GraphQL;
using GrapeCity.Enterprise.Data.DatasetManager;
using GraphQL.Types;
using System.Data.Common;
using GrapeCity.Enterprise.Data.DataSource.Common.AdoBase;
using Newtonsoft.Json;
using GrapeCity.Data.DataSource.Common.Abstraction.WebConfig;
using System.Linq;
using Microsoft.Extensions.DependencyInjection;
using Grapecity.Enterprise.Server.Storage;
using GrapeCity.Enterprise.Storage.Facade;
using GrapeCity.Enterprise.Data.Abstraction;
using Grapecity.Enterprise.Server.Dataset.Utils;
using Grapecity.Enterprise.Server.Dataset;
#if  SERVICES_SERVER
namespace Grapecity.Enterprise.Dataset.Service
#elif PORTAL_SERVER
namespace Grapecity.Enterprise.Server.Dataset
#else
namespace Grapecity.Enterprise.Server
#endif
{
    public class DataSourceInfoGraphType : ObjectGraphType<DataSourceViewModel>
    {
        public DataSourceInfoGraphType()
        {
            Field<StringGraphType>("id", "Datasource id", null,
                x => x.Source.Id);
            Field<StringGraphType>("name", "Datasource name", null,
                x => x.Source.Name);
            Field<StringGraphType>("provider", "The provider of this data source", null,
                x => x.Source.Provider);
            Field<BooleanGraphType>("useMultiTenant", "Whether connection string of this data source is multi-tenant.", null,
                x => x.Source.UseMultiTenant);
            Field<BooleanGraphType>("isExtracted", "Indicate if the data is extracted from a file or web api.", null,
                x => x.Source.IsExtracted);
            Field<BooleanGraphType>("useUserContext", "Whether connection string of this data source contains user-context tokens.", null,
                x => x.Source.UseUserContext);
            Field<BooleanGraphType>("allowProcedure", "Whether the data source supports store procedure.", null,
                x => x.Source.AllowProcedure);
            Field<BooleanGraphType>("supportNativeQuery", "Whether the data source supports native query.", null,
                x => x.Source.SupportNativeQuery); 
            Field<BooleanGraphType>("supportDirectQuery", "Whether the data source supports Direct query.", null,
                context =>
                {
                    var queryContext = context.GetQueryContext();
                    var datasetManager = queryContext.Services.GetService(typeof(IDatasetManager)) as IDatasetManager;
                    var storageSession = queryContext.StorageSession;
                    var dataSourceDoc = storageSession.GetAttachmentContent<Server.Storage.Document, DataSourceDocument>(context.Source.Id);
                    var provider = dataSourceDoc.Provider;
                    var connectionString = dataSourceDoc.ConnectionString;
                    var providerinfo = datasetManager.ProviderManager.GetProviderInfo(dataSourceDoc.Provider);
                    var supportDirectQuery = providerinfo.SupportDirectQuery;
                    if(supportDirectQuery && provider.ToUpper() == "JSON")
                    {
                        var builder = new DbConnectionStringBuilder();
                        builder.ConnectionString = connectionString;
                        if(builder.TryGetValue("sourcetype",out var value))
                        {
                            if(value.ToString().ToUpper() == "WEB")
                            {
                                return true;
                            }
                        }
                        return false;
                    }
                    return supportDirectQuery;
                });
            Field<BooleanGraphType>("hasParameters", "Whether connection string of this data source contains parameters", null,
                context =>
                {
                    var queryContext = context.GetQueryContext();
                    var datasetManager = queryContext.Services.GetRequiredService<IDatasetManager>();
                    var dataSourceDoc = queryContext.StorageSession.GetAttachmentContent<Server.Storage.Document, DataSourceDocument>(context.Source.Id);
                    return datasetManager.ProviderManager.GetProviderInfo(dataSourceDoc.Provider).FuncHasDataSourceParameters(dataSourceDoc.ConnectionString);
                });
            Field<BooleanGraphType>("hasMultipleBaseAddresses","Whether connection string of this data source contains parameters", null,
                context =>
                {
                    var queryContext = context.GetQueryContext();
                    var datasetManager = queryContext.Services.GetRequiredService<IDatasetManager>();
                    var dataSourceDoc = queryContext.StorageSession.GetAttachmentContent<Server.Storage.Document, DataSourceDocument>(context.Source.Id);
                    var connectionString = dataSourceDoc.ConnectionString;
                    var builder = new GCConnectionStringBuilder(connectionString);
                    string multiBaseUriConfig = builder.GetItem("WebConfigWithMultiBaseURI");                    
                    var webConfigWithMultiBaseURI = string.IsNullOrEmpty(multiBaseUriConfig) ? null : JsonConvert.DeserializeObject<WebConfigWithMultiBaseURI>(multiBaseUriConfig);
                    return webConfigWithMultiBaseURI?.BaseURIs?.Count() > 1;
                });
            Field<BooleanGraphType>("hasEndpointParameters", "Whether connection string of this data source contains parameters", null,
                context =>
                {
                    var queryContext = context.GetQueryContext();
                    var datasetManager = queryContext.Services.GetRequiredService<IDatasetManager>();
                    var dataSourceDoc = queryContext.StorageSession.GetAttachmentContent<Server.Storage.Document, DataSourceDocument>(context.Source.Id);
                    if (!dataSourceDoc.Provider.Equals("Json", System.StringComparison.InvariantCultureIgnoreCase))
                    {
                        return false;
                    }
                    var connectionString = dataSourceDoc.ConnectionString;
                    var builder = new GCConnectionStringBuilder(connectionString);
                    string multiBaseUriConfig = builder.GetItem("WebConfigWithMultiBaseURI");                    
                    var webConfigWithMultiBaseURI = string.IsNullOrEmpty(multiBaseUriConfig) ? null : JsonConvert.DeserializeObject<WebConfigWithMultiBaseURI>(multiBaseUriConfig);
                    if (webConfigWithMultiBaseURI == null)
                        return false;
                    var endpoints = webConfigWithMultiBaseURI.Endpoints;
                    return endpoints.Any(e => e.Parameters.Count() > 0);
                });
        }

        internal class DataSourceType : DocumentExtensionType
        {
            public DataSourceType(IComplexGraphType documentType)
                : base(documentType)
            {
                Name = "DataSource";
                IsTypeOf = obj =>
                {
                    var envelope = obj as Envelope<Server.Storage.Document>;
                    return envelope != null && envelope.Value?.DocumentType == "dsc";
                };

                Field<StringGraphType>("dataProvider", null, null,
                    context =>
                    {
                        var queryContext = context.GetQueryContext();
                        var storageSession = queryContext.StorageSession;
                        var meta = context.Source.Value.Meta;

                        if (!string.IsNullOrEmpty(meta))
                        {
                            var provider = meta.TryGetMetaValue("DSC_PROVIDER");
                            if (!string.IsNullOrEmpty(provider))
                            {
                                return provider;
                            }
                        }
                        var dataSourceDoc = storageSession.GetAttachmentContent<Server.Storage.Document, DataSourceDocument>(context.Source);
                        return dataSourceDoc.Provider;
                    });
            }
        }
    }
}
