/*
 * Defines the read side of a GraphQL schema for data sources as one object graph type whose
 * constructor registers every query field with its arguments and resolver. Each resolver gets the
 * per-request query context, then uses its storage session to find data source documents and the
 * provider manager service to describe providers, open connections and read database metadata.
 * Fields that take a document id follow one sequence: load the revision, check access, check that
 * its document type is the data source type, then read the attached data source definition.
 * Failures become GraphQL errors, and most fields return null once any error has been recorded.
 */
using GraphQL;
using GraphQL.Types;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using GrapeCity.Data.DataSource.Common.Abstraction.Exceptions;
using GrapeCity.Enterprise.Data.DataExtraction.Abstraction;
using GrapeCity.Enterprise.Data.DataSource.Common.Schema;
using GrapeCity.Enterprise.Data.DataSource.ProviderManager;
using Microsoft.Extensions.DependencyInjection;
using Grapecity.Enterprise.Server.Dataset.Services;
using Grapecity.Enterprise.Server.Dataset.Utils;
using Grapecity.Enterprise.Server.GraphQL;
using Grapecity.Enterprise.Server.Dataset.Controllers.GraphQL;
using Grapecity.Enterprise.Server.Storage;
using GrapeCity.Enterprise.Storage.Facade;
using GrapeCity.Enterprise.Storage.Facade.Exceptions;
using GrapeCity.Enterprise.Data.DataSource.Common.Provider;
using GrapeCity.Enterprise.Storage.Extension;
using Grapecity.Enterprise.Server.Dataset;

namespace Grapecity.Enterprise.Server.Dataset
{
    /// <summary>
    /// Root query type for data source fields. All behaviour lives in resolver lambdas registered
    /// in the constructor, plus one private static helper for reading stored procedure parameter
    /// metadata.
    /// </summary>
    public class DataSourceQuery : ObjectGraphType
    {
        /// <summary>
        /// Registration happens once, when the type is built. Resolvers hold no state between
        /// calls: everything they use comes from the resolve context of each request.
        /// </summary>
        public DataSourceQuery()
        {
            // The GraphQL type name is taken from the class name, so renaming the class changes
            // the name clients see in the schema.
            Name = nameof(DataSourceQuery);

            Field<ListGraphType<DataSourceCategoryGraphType>>(
                "datasourceProviders",
                "Gets the list of the all registered data source providers.",
                resolve: context =>
                {
                    // The query context carries the request's service provider and storage
                    // session. Every resolver in this type starts from it.
                    var queryContext = context.GetQueryContext();
                    var factory = queryContext.Services.GetService<IProviderManager>();
                    // Editor configurations are keyed by provider name. A provider with no entry
                    // gets a null EditorConfig instead of causing an error.
                    var editorConfigs = factory.GetLoadedProviderEditorConfig();
                    // A provider counts as unavailable when it has no ConnectionType. It is still
                    // listed, only flagged, so clients can show it as disabled.
                    return factory.GetLoadedProviders(false)
                        .Select(s => new DataSourceCategory
                        {
                            Name = s.ProviderName,
                            DisplayName = s.DisplayName,
                            Category = s.Category,
                            EditorConfig = editorConfigs.TryGetValue(s.ProviderName, out var value) ? value : null,
                            Unavailable = s.ConnectionType == null
                        })
                        .ToList();
                });

            // Lists data source documents with optional filters. Unset boolean arguments mean the
            // filter is skipped, not matched against false. Rows whose provider is unknown to the
            // provider manager are left out of the result.
            Field<ListGraphType<DataSourceInfoGraphType>>(
                    "datasources",
                    "Query the specified datasource collection by specified id.",
                    new QueryArguments(
                        new QueryArgument<StringGraphType>
                        {
                            Name = "search",
                            Description = "Datasource name."
                        },
                        new QueryArgument<BooleanGraphType>
                        {
                            Name = "useMultiTanent",
                            Description = "Name pattern of the datasource to search. Datasources whose name contains this value will be returned."
                        },
                        new QueryArgument<BooleanGraphType>
                        {
                            Name = "useUserContext",
                            Description = "Whether to list datasources which is referencing OrganizationContext properties on connection string. This is an optional parameter with default empty value meaning all datasource will be listed."
                        },
                        new QueryArgument<BooleanGraphType>
                        {
                            Name = "isExtracted",
                            Description = "Whether to list datasources which has been extracted into database. This is an optional parameter with default empty value meaning that all datasources will be listed."
                        },
                        new QueryArgument<StringGraphType>
                        {
                            Name = "providers",
                            Description = "Provider name of the datasource to search. Datasources whose provider name is contained by these values will be returned. Separate multiple values with commas."
                        }
                    ),
                    context =>
                    {
                        // The boolean arguments are read as nullable so the resolver can tell an
                        // omitted argument apart from an explicit false.
                        var queryContext = context.GetQueryContext();
                        var session = queryContext.StorageSession;
                        var search = context.GetArgument<string>("search");
                        // The argument name "useMultiTanent" is read with exactly the spelling it
                        // was declared with. Changing one spelling without the other makes the
                        // filter always read null.
                        var useMultiTenant = context.GetArgument<bool?>("useMultiTanent");
                        var useUserContext = context.GetArgument<bool?>("useUserContext");
                        var isExtracted = context.GetArgument<bool?>("isExtracted");
                        var providers = context.GetArgument<string>("providers");
                        var documents = session.Query<Document>();
                        var datasources = session.Query<DataSource>();
                        // Each data source record is joined to its document through DocId. Only
                        // documents of the data source type take part, so a DataSource record with
                        // no matching document never appears.
                        var list = from doc in documents
                                   join ds in datasources on doc.Id equals ds.Value.DocId
                                   where doc.Value.DocumentType == DataSourceConstants.DocumentType
                                   select new
                                   {
                                       // The projection combines document metadata (id, title,
                                       // modified time) with data source flags and provider, so
                                       // every filter below runs on this single shape.
                                       Id = doc.Id,
                                       Name = doc.Value.Title,
                                       UseUserContext = ds.Value.UseUserContext,
                                       UseMultiTenant = ds.Value.UseMultiTenant,
                                       IsExtracted = ds.Value.Extracted,
                                       Provider = ds.Value.Provider,
                                       Modified = doc.Modified
                                   };

                        // Each present filter narrows the still-deferred query. The filters
                        // combine as AND, so useMultiTenant=true with isExtracted=false returns
                        // only rows matching both.
                        if (useMultiTenant.HasValue) list = list.Where(d => d.UseMultiTenant == useMultiTenant.Value);
                        if (useUserContext.HasValue) list = list.Where(d => d.UseUserContext == useUserContext.Value);
                        if (isExtracted.HasValue) list = list.Where(d => d.IsExtracted == isExtracted.Value);
                        // The name search is a case-insensitive substring match, done by
                        // upper-casing both sides. For example, "sal" matches a title of "Monthly
                        // Sales".
                        if (!string.IsNullOrEmpty(search)) list = list.Where(d => d.Name.ToUpper().Contains(search.ToUpper()));

                        // Provider names are normalised to upper case in a set. For example,
                        // "sql,,Json" becomes {"SQL","JSON"}, because empty entries are removed by
                        // the split option.
                        var providerNames = new HashSet<string>();
                        if (!string.IsNullOrEmpty(providers))
                        {
                            var providerStrings = providers.Split(",", StringSplitOptions.RemoveEmptyEntries);
                            foreach (var providerString in providerStrings) providerNames.Add(providerString.ToUpper());
                        }

                        // The provider filter is only added when at least one name survives the
                        // split. An argument made only of commas therefore behaves like an omitted
                        // argument.
                        if (providerNames.Any()) list = list.Where(p => providerNames.Contains(p.Provider.ToUpper()));

                        var providerManager = queryContext.Services.GetService<IProviderManager>();

                        // The query is materialised first, so the per-row provider lookup runs in
                        // memory over the fetched rows. Rows for which GetProviderInfo returns
                        // null are dropped before AllowProcedure and SupportNativeQuery are copied
                        // from the provider info.
                        return list.ToList()
                            .Select(a => new { a, info = providerManager.GetProviderInfo(a.Provider) })
                            .Where(tup => tup.info != null)
                            .Select(tup => new DataSourceViewModel
                            {
                                Id = tup.a.Id,
                                Name = tup.a.Name,
                                UseUserContext = tup.a.UseUserContext,
                                UseMultiTenant = tup.a.UseMultiTenant,
                                IsExtracted = tup.a.IsExtracted,
                                Provider = tup.a.Provider,
                                Modified = tup.a.Modified,
                                AllowProcedure = tup.info.AllowProcedure,
                                SupportNativeQuery = tup.info.SupportNativeQuery,
                            })
                            .ToList();
                    });

            // Checks a proposed data source name. The field never returns true: false means the
            // name is free, and null with an error means the name is invalid or already used.
            Field<BooleanGraphType>(
                "datasourceNameExist",
                "Determine if the datasource name exists.",
                new QueryArguments(
                    new QueryArgument<StringGraphType>
                    {
                        Name = "name",
                        Description = "Datasource name"
                    }),
                context =>
                {
                    var name = context.GetArgument<string>("name");
                    var queryContext = context.GetQueryContext();
                    var session = queryContext.StorageSession;
                    // An invalid name only records an error here. The lookup below still runs, and
                    // the null return at the end handles both kinds of error the same way.
                    if (!Utils.Utils.IsValidDocumentName(name))
                    {
                        context.Errors.Add(new CustomGraphQLExecutionError(
                            (int)CustomGraphQLExecutionError.ErrorCode.InvalidName,
                            "Invalid document name. Document name can not be empty and please do not use restricted symbols < > \\ : ? * / | \" and do not use . (dot) as the first symbol in the document name."));
                    }
                    // The comparison lower-cases both titles, so "Sales" and "sales" count as the
                    // same name. Only documents of the data source type are compared, so a
                    // different document type with the same title does not collide.
                    var result = session.Query<Document>()
                        .Where(d =>
                        d.Value.DocumentType == DataSourceConstants.DocumentType &&
                        d.Value.Title.ToLower() == name.ToLower()).Any();
                    if (result)
                    {
                        // The offending name is attached as error data so clients can show it next
                        // to the DocumentExists code.
                        context.Errors.Add(new CustomGraphQLExecutionError((int)CustomGraphQLExecutionError.ErrorCode.DocumentExists, "Data source already exists.", new Dictionary<string, object> { { "name", name } }));
                    }
                    if (context.Errors.Any()) return null;
                    return false;
                }
            );

            // Returns one data source document with its attached definition. A version is
            // optional: null means the latest revision, otherwise that numbered revision.
            Field<DataSourceGraphType>(
                    "datasource",
                    "Query the specified datasource document by specified id and version.",
                    new QueryArguments(
                        new QueryArgument<NonNullGraphType<StringGraphType>> { Name = "id", Description = "Id of datasource document." },
                        new QueryArgument<IntGraphType> { Name = "version", Description = "Version of datasource document. This is an optional parameter with default empty value meaning that the latest version of the datasource document will be returned." }),
                    context =>
                    {
                        var queryContext = context.GetQueryContext();
                        var id = context.GetArgument<string>("id");
                        var version = context.GetArgument<int?>("version");
                        var session = queryContext.StorageSession;
                        // An empty id records InvalidParameter but does not stop the lookup. Any
                        // error it raises is handled together with the others at the shared error
                        // check below.
                        if (string.IsNullOrEmpty(id)) context.Errors.Add(new CustomGraphQLExecutionError((int)CustomGraphQLExecutionError.ErrorCode.InvalidParameter, "Invalid parameter."));
                        Revision<Document> docRevision = null;
                        Envelope<DataSource> dataSourceEvl = null;
                        try
                        {
                            // The latest-revision path gets the current document and converts it
                            // to a revision with CastToRevision, so both branches produce the same
                            // Revision type.
                            docRevision = version == null ? session.Get<Document>(id).CastToRevision() : session.Get<Document>(id, version);
                            // A null revision returns immediately, because the type check and
                            // attachment read below both need the revision value.
                            if (docRevision == null)
                            {
                                context.Errors.Add(new CustomGraphQLExecutionError((int)CustomGraphQLExecutionError.ErrorCode.DocumentNotFound, "Document not found."));
                                return null;
                            }
                            // The data source record is found by its DocId field, through a cache
                            // when possible. Its FileName is needed for the returned view model.
                            dataSourceEvl = session.ReadCacheOrFetch<DataSource>("DocId", id);
                        }
                        catch (RevisionNotFoundException)
                        {
                            context.Errors.Add(new CustomGraphQLExecutionError((int)CustomGraphQLExecutionError.ErrorCode.DocumentNotFound, "Document not found."));
                        }
                        catch (EntityNotFoundException)
                        {
                            context.Errors.Add(new CustomGraphQLExecutionError((int)CustomGraphQLExecutionError.ErrorCode.DocumentNotFound, "Document not found."));
                        }
                        catch (NoEntityPermissionException)
                        {
                            context.Errors.Add(new CustomGraphQLExecutionError((int)CustomGraphQLExecutionError.ErrorCode.DocumentAccessRejected, "You don't have permission to access the document."));
                        }
                        // The document type is compared without regard to case. This check only
                        // runs when a revision was actually loaded.
                        if (docRevision != null && !docRevision.Value.DocumentType.Equals(DataSourceConstants.DocumentType, StringComparison.OrdinalIgnoreCase))
                        {
                            context.Errors.Add(new CustomGraphQLExecutionError((int)CustomGraphQLExecutionError.ErrorCode.WrongDocumentType, "Wrong document type."));
                        }
                        // Any error from the steps above stops the resolver here, before the
                        // attachment is read from a revision that may be missing or of the wrong
                        // type.
                        if (context.Errors.Any()) return null;
                        // The attachment of the document revision is read as the data source
                        // definition that the view model is built from.
                        var dataSource = session.GetAttachmentContent<Document, GrapeCity.Enterprise.Data.Abstraction.DataSourceDocument>(docRevision);
                        return new DataSourceViewModel(id, docRevision.Value.Title, dataSource, dataSourceEvl.Value.FileName);
                    }
                );

            // Batch schema lookup for several data sources. Unlike the other fields, errors are
            // collected as serialised strings in the returned result, so one failing id does not
            // hide the schemas of the others.
            Field<DataSourceSchemasGraphType>(
                "datasourceSchemas",
                "A batch version of query ‘datasourceSchema’. Schema is its structure described in a formal language supported by the database management system.",
                new QueryArguments(
                    new QueryArgument<NonNullGraphType<StringGraphType>> { Name = "ids", Description = "A list of the id of datasource document to be queried schema." },
                    new QueryArgument<BooleanGraphType> { Name = "loadMappingConfig", Description = "Weather the datasource should load the mapping configuration.", DefaultValue = false },
                    new QueryArgument<BooleanGraphType> { Name = "loadColumns", Description = "Weather the datasource should load the column schema information.", DefaultValue = false }),
                context =>
                {
                    var queryContext = context.GetQueryContext();
                    // The ids argument is split on every comma with no trimming or removal of
                    // empty entries, so each piece is used exactly as written.
                    var ids = context.GetArgument<string>("ids").Split(',');
                    var fillColumns = context.GetArgument<bool>("loadColumns");
                    var loadMappingConfig = context.GetArgument<bool>("loadMappingConfig");
                    var providerManager = queryContext.Services.GetService<IProviderManager>();
                    var operativeDataSource = queryContext.Services.GetService<IOperativeDataSourceService>();
                    var session = queryContext.StorageSession;
                    // The reference check is awaited synchronously with Result. It returns
                    // documents the caller may not access, plus ids that were not found, and both
                    // sets are reported before any schema is loaded.
                    var (docs, refIds) = session.DocumentReferenceCheckerAsync(ids.ToList()).Result;
                    var result = new DataSourceSchemasResult();
                    if (docs.Any())
                    {
                        // Titles of the rejected documents are joined into a single string. For
                        // example, two rejected titles "A" and "B" become "A, B" in the error's
                        // name field.
                        var t = string.Join(", ", docs.Select(no => no?.Value?.Title));
                        result.Errors.Add(
                            new CustomGraphQLExecutionError(
                                (int)CustomGraphQLExecutionError.ErrorCode.DocumentRefAccessWithSourceRejected,
                                "You have not enough permission to access datasource.",
                                new Dictionary<string, object> { { "name", t }, { "warning", false } }
                            ).CustomSerializeExecutionError()
                        );
                    }
                    // Ids that were not found are reported with warning set to true, unlike the
                    // permission error above, which sets it to false.
                    if (refIds.Any())
                    {
                        result.Errors.Add(
                            new CustomGraphQLExecutionError(
                                (int)CustomGraphQLExecutionError.ErrorCode.DocumentNotFound,
                                "Document not found.",
                                new Dictionary<string, object> { { "ids", refIds }, { "warning", true } }
                            ).CustomSerializeExecutionError()
                        );
                    }
                    // Ids already reported by the reference check are excluded, so each id is
                    // reported at most once and no schema load is tried for it.
                    var excludeIds = new HashSet<string>(docs.Select(p => p.RefId).Concat(refIds));
                    var incomingDocIds = ids.Where(i => !excludeIds.Contains(i));
                    foreach (var id in incomingDocIds)
                    {
                        Revision<Document> dataSourceDocument = null;
                        try
                        {
                            // Every failure while loading a single data source adds an error and
                            // continues with the next id. The batch as a whole never throws from
                            // this step.
                            dataSourceDocument = session.GetDatasourceAsync(id).Result;
                        }
                        catch (InvalidOperationException e)
                        {
                            result.Errors.Add(new ExecutionError(e.Message).ToString());
                            continue;
                        }
                        catch (NoEntityPermissionException e)
                        {
                            result.Errors.Add(new ExecutionError(e.Message).ToString());
                            continue;
                        }
                        catch (EntityNotFoundException e)
                        {
                            result.Errors.Add(new ExecutionError(e.Message).ToString());
                            continue;
                        }
                        catch (Exception e)
                        {
                            // The catch-all adds a fixed message when the exception has an empty
                            // message, so the error list never gets a blank entry.
                            result.Errors.Add(new ExecutionError(string.IsNullOrEmpty(e.Message) ? "Can not access referenced datasource." : e.Message));
                            continue;
                        }

                        // A null result without an exception is reported as a missing referenced
                        // data source and skipped.
                        if (dataSourceDocument == null)
                        {
                            result.Errors.Add(new ExecutionError("Can not find referenced datasource."));
                            continue;
                        }
                        var dataSource = session.GetAttachmentContent<Document, GrapeCity.Enterprise.Data.Abstraction.DataSourceDocument>(dataSourceDocument);

                        try
                        {
                            // Building the schema view model does the schema loading and can
                            // throw. The id is the document's RefId, and the mapping configs are
                            // always passed in, while the loadMappingConfig flag below decides
                            // whether a second conversion step runs.
                            var dataSourceSchemaVM = new DataSourceSchemaViewModel(providerManager, dataSourceDocument.RefId, dataSourceDocument.Value.Title, dataSource.Provider, dataSource.ConnectionString, fillColumns, dataSource.MappingConfigs);
                            // The mapping conversion only runs when the definition has mapping
                            // configs and the caller asked for them. Otherwise the plain model is
                            // added.
                            if (dataSource.MappingConfigs != null && loadMappingConfig)
                            {
                                dataSourceSchemaVM = SchemaViewModelHelper.ModelConverterWithMappingConfig(dataSourceSchemaVM, dataSource);
                            }
                            result.Models.Add(dataSourceSchemaVM);
                        }
                        catch (NameMappingException)
                        {
                            result.Errors.Add(new CustomGraphQLExecutionError(
                                (int)CustomGraphQLExecutionError.ErrorCode.MappedDataSourceSchemaNotMatchNameMappingSchema,
                                "The mapped datasource connection string has used the context field for name mapping, and the mapped datasource schema does not match the name mapping schema.").CustomSerializeExecutionError());
                        }
                        catch
                        {
                            // For the two providers listed here, compared without regard to case,
                            // a failed schema load still yields an empty model carrying the id,
                            // name and provider, instead of a connection error.
                            var specialDS = new[] { "ODBC", "ElasticSearchDSL" };
                            if (specialDS.Contains(dataSource.Provider, StringComparer.OrdinalIgnoreCase))
                            {
                                var schemaModel = DataSourceSchemaViewModel.CreateEmptyModel();
                                schemaModel.Id = dataSourceDocument.RefId;
                                schemaModel.Name = dataSourceDocument.Value.Title;
                                schemaModel.Provider = dataSource.Provider;
                                result.Models.Add(schemaModel);
                            }
                            else
                            {
                                // Other providers get a connection error carrying the data source
                                // title, and no model is added for them.
                                result.Errors.Add(
                                    new CustomGraphQLExecutionError(
                                        (int)CustomGraphQLExecutionError.ErrorCode.DocumentCannotGetConnection,
                                        "Can not connect to datasource {name}.",
                                        new Dictionary<string, object>
                                        {{"name", dataSourceDocument.Value.Title}, {"warning", false}}
                                    ).CustomSerializeExecutionError()
                                );
                            }
                        }
                    }
                    return result;
                }
            );

            // Fetches a schema straight from a provider name and connection string, without any
            // stored document. The id is therefore empty and no mapping configs are passed.
            Field<DataSourceSchemaGraphType>(
                "datasourceSchema",
                "Get database schema.",
                new QueryArguments(
                    new QueryArgument<NonNullGraphType<StringGraphType>> { Name = "name", Description = "Datasource name. This value doesn't affect how the schema is fetched and is only a hint property on result." },
                    new QueryArgument<NonNullGraphType<StringGraphType>> { Name = "provider", Description = "Datasource provider." },
                    new QueryArgument<NonNullGraphType<StringGraphType>> { Name = "connectionString", Description = "Datasource connection string." },
                    new QueryArgument<BooleanGraphType> { Name = "loadColumns", Description = "Weather the datasource should load the column schema information.", DefaultValue = false }),
                context =>
                {
                    var queryContext = context.GetQueryContext();
                    var name = context.GetArgument<string>("name");
                    var provider = context.GetArgument<string>("provider");
                    var connectionString = context.GetArgument<string>("connectionString");
                    var fillColumns = context.GetArgument<bool>("loadColumns");
                    var providerManager = queryContext.Services.GetService<IProviderManager>();
                    var session = queryContext.StorageSession;
                    // The empty model is only a placeholder. It is replaced on success, and on
                    // failure the error check returns null, so the placeholder itself is never
                    // returned.
                    var databaseInfoModel = DataSourceSchemaViewModel.CreateEmptyModel();
                    try
                    {
                        // Any exception from the constructor is reduced to one generic
                        // GetSchemaFailed error. The original exception is not passed back to the
                        // client.
                        databaseInfoModel = new DataSourceSchemaViewModel(providerManager, string.Empty, name, provider, connectionString, fillColumns, null);
                    }
                    catch (Exception)
                    {
                        context.Errors.Add(new CustomGraphQLExecutionError((int)CustomGraphQLExecutionError.ErrorCode.GetSchemaFailed, "Get schema failed."));
                    }
                    if (context.Errors.Any()) return null;
                    return databaseInfoModel;
                });

            // Reads the columns of one table through the schema helper for a given provider and
            // connection string, without any stored document.
            Field<DatasourceSchemaTableGraphType>(
                "datasourceColumnSchema",
                "Get database schema.",
                new QueryArguments(
                    new QueryArgument<NonNullGraphType<StringGraphType>> { Name = "provider", Description = "Datasource provider." },
                    new QueryArgument<NonNullGraphType<StringGraphType>> { Name = "connectionString", Description = "Datasource connection string." },
                    new QueryArgument<NonNullGraphType<StringGraphType>> { Name = "schema", Description = "Name of database schema." },
                    new QueryArgument<NonNullGraphType<StringGraphType>> { Name = "tableName", Description = "Name of table." }),
                context =>
                {
                  var queryContext = context.GetQueryContext();
                  var provider = context.GetArgument<string>("provider");
                  var connectionString = context.GetArgument<string>("connectionString");
                  var dataSourceSchema = context.GetArgument<string>("schema");
                  var tableName = context.GetArgument<string>("tableName");
                  var providerManager = queryContext.Services.GetService<IProviderManager>();
                  var session = queryContext.StorageSession;
                  var tableSchema = TableSchemaViewModel.CreateEmptyModel();
                  try
                  {
                    // The helper is disposed when the block ends, whether reading the columns
                    // succeeds or throws.
                    using (var helper = new GrapeCity.Enterprise.Data.DatasetManager.SchemaHelper(providerManager, provider, connectionString))
                    {
                      // An empty or null schema argument is stored as an empty string in
                      // TableSchema.
                      tableSchema.TableSchema = string.IsNullOrEmpty(dataSourceSchema) ? string.Empty : dataSourceSchema;
                      tableSchema.OriginName = tableName;
                      // The display name is bracket-qualified only when a schema is given. For
                      // example, schema "dbo" and table "Orders" give "[dbo].[Orders]", while no
                      // schema gives just "Orders".
                      tableSchema.Name = !string.IsNullOrEmpty(dataSourceSchema) ? $"[{dataSourceSchema}].[{tableName}]" : tableName ?? "";
                      // Column information is requested with the "Columns" collection name,
                      // filtered by schema and table. Each row must provide ColumnName and
                      // DataType, and may provide TypeSupplement.
                      var dtColumnInformation = helper.GetUnifiedSchema("Columns", dataSourceSchema, tableName);
                      foreach (DataRow row in dtColumnInformation.Rows)
                      {
                        tableSchema.Columns.Add(new ColumnViewModel
                        {
                          Name = (string)row["ColumnName"],
                          DataType = StringComparer.InvariantCultureIgnoreCase.Equals("Date", row["TypeSupplement"]) ? "Date" : ((Type)row["DataType"]).Name
                        });
                      }
                    }
                  }
                  catch (Exception)
                  {
                    // Any failure, including a missing column in the returned rows, becomes one
                    // GetSchemaFailed error and a null result.
                    context.Errors.Add(new CustomGraphQLExecutionError((int)CustomGraphQLExecutionError.ErrorCode.GetSchemaFailed, "Get schema failed."));
                  }

                  if (context.Errors.Any()) return null;
                  return tableSchema;
                });
                
            // Lists stored procedure names grouped by owning schema for a stored data source.
            // Providers that do not allow procedures, and any failure while reading metadata, give
            // an empty list.
            Field<ListGraphType<DataSourceProceduresSchemaGraphType>>(
                "datasourceProceduresSchema",
                "Lists schema of stored procedures in remote database specified by given datasource id and version.",
                new QueryArguments(
                    new QueryArgument<NonNullGraphType<StringGraphType>> { Name = "id", Description = "Id of the datasource document." },
                    new QueryArgument<IntGraphType> { Name = "version", Description = "Version of the datasource document. This is an optional parameter with default empty value meaning that the latest version of datasource document will be returned." }),
                context =>
                {
                    var queryContext = context.GetQueryContext();
                    var id = context.GetArgument<string>("id");
                    var version = context.GetArgument<int?>("version");
                    var session = queryContext.StorageSession;
                    // As in the other document fields, an empty id records an error without
                    // stopping the lookup. The shared error check below ends the request.
                    if (string.IsNullOrEmpty(id)) context.Errors.Add(new ExecutionError("Invalid parameter."));
                    Revision<Document> docRevision = null;
                    try
                    {
                        // Passing a null version is expected to select the latest revision. The
                        // single-document field above uses a separate call for that case instead.
                        docRevision = session.Get<Document>(id, version);
                    }
                    catch (RevisionNotFoundException)
                    {
                        context.Errors.Add(new ExecutionError("Document not found."));
                    }
                    catch (EntityNotFoundException)
                    {
                        context.Errors.Add(new ExecutionError("Document not found."));
                    }
                    catch (NoEntityPermissionException)
                    {
                        context.Errors.Add(new ExecutionError("Access denied."));
                    }
                    if (docRevision != null && !docRevision.Value.DocumentType.Equals(DataSourceConstants.DocumentType, StringComparison.OrdinalIgnoreCase))
                    {
                        context.Errors.Add(new ExecutionError("Wrong document type."));
                    }
                    if (context.Errors.Any()) return null;
                    var dataSource = session.GetAttachmentContent<Document, GrapeCity.Enterprise.Data.Abstraction.DataSourceDocument>(docRevision);
                    var providerManager = queryContext.Services.GetRequiredService<IProviderManager>();
                    // Provider support is checked before any connection is made, so no connection
                    // is opened for a provider that does not allow procedures.
                    var providerInfo = providerManager.GetProviderInfo(dataSource.Provider);
                    var schemaList = new List<DataSourceProceduresSchemaType>();
                    if (!providerInfo.AllowProcedure) // Do not get stored procedure from remote datasource
                    {
                        return schemaList;
                    }
                    // The connection is created before the try block. Only opening it and reading
                    // the schema fall back to an empty table on failure.
                    var (conn, _) = providerManager.CreateConnection(dataSource.Provider, dataSource.ConnectionString);
                    DataTable procedureSchema;
                    try
                    {
                        using (conn)
                        {
                            conn.Open();
                            // The connection is cast to the unified schema interface and asked for
                            // its "procedures" collection. The using block closes the connection
                            // before the rows are processed.
                            procedureSchema = ((IGetUnifiedSchema)conn).GetSchema("procedures");
                        }
                    }
                    catch
                    {
                        procedureSchema = new DataTable();
                    }

                    // Each row must have ProcedureSchema and ProcedureName columns. ToString turns
                    // database nulls into empty strings.
                    foreach (DataRow row in procedureSchema.Rows)
                    {
                        var ownerSchema = row["ProcedureSchema"].ToString();
                        var procedureName = row["ProcedureName"].ToString();
                        // Schemas are grouped without regard to case, in first-seen order. For
                        // example, rows (dbo,A), (DBO,B), (sales,C) give two groups, "dbo" with
                        // [A,B] and "sales" with [C], and the first spelling seen becomes the
                        // group name.
                        var schema = schemaList.FirstOrDefault(p =>
                            p.Schema.Equals(ownerSchema, StringComparison.OrdinalIgnoreCase));
                        if (schema == null)
                        {
                            schema = new DataSourceProceduresSchemaType()
                            {
                                Schema = ownerSchema,
                                ProcedureNames = new List<string>()
                            };
                            schemaList.Add(schema);
                        }

                        schema.ProcedureNames.Add(procedureName);
                    }

                    return schemaList;
                }
            );

            // Lists every stored procedure with its parameters for a stored data source, reading
            // parameter metadata once for the whole database and grouping it by schema and
            // procedure.
            Field<ListGraphType<ProcedureParametersGraphType>>(
                "datasourceProcedureInfo",
                "Lists all the stored procedures together with information of their parameters of remote database specified by given datasource id and version.",
                new QueryArguments(
                    new QueryArgument<NonNullGraphType<StringGraphType>> { Name = "id", Description = "Id of datasource document." },
                    new QueryArgument<IntGraphType> { Name = "version", Description = "Version of datasource document. This is an optional parameter with default empty value meaning that the latest version of datasource document will be used." }),
                context =>
                {
                    var queryContext = context.GetQueryContext();
                    var id = context.GetArgument<string>("id");
                    var version = context.GetArgument<int?>("version");
                    var session = queryContext.StorageSession;
                    if (string.IsNullOrEmpty(id)) context.Errors.Add(new ExecutionError("Invalid parameter."));
                    Revision<Document> docRevision = null;
                    try
                    {
                        docRevision = session.Get<Document>(id, version);
                    }
                    catch (RevisionNotFoundException)
                    {
                        context.Errors.Add(new ExecutionError("Document not found."));
                    }
                    catch (EntityNotFoundException)
                    {
                        context.Errors.Add(new ExecutionError("Document not found."));
                    }
                    catch (NoEntityPermissionException)
                    {
                        context.Errors.Add(new ExecutionError("Access denied."));
                    }
                    if (docRevision != null && !docRevision.Value.DocumentType.Equals(DataSourceConstants.DocumentType, StringComparison.OrdinalIgnoreCase))
                    {
                        context.Errors.Add(new ExecutionError("Wrong document type."));
                    }
                    if (context.Errors.Any()) return null;
                    var dataSource = session.GetAttachmentContent<Document, GrapeCity.Enterprise.Data.Abstraction.DataSourceDocument>(docRevision);
                    var providerManager = queryContext.Services.GetRequiredService<IProviderManager>();
                    var providerInfo = providerManager.GetProviderInfo(dataSource.Provider);
                    // The empty early return only happens when the provider name equals this
                    // literal and the provider does not allow procedures. Every other provider
                    // continues to the metadata query.
                    if (dataSource.Provider == "Postgres" && !providerInfo.AllowProcedure) // Do not get stored procedure from remote datasource
                    {
                        return new List<ProcedureParametersType>();
                    }
                    // There is no try block here, so a failure to connect or to read the schema
                    // propagates out of the resolver instead of giving an empty list.
                    var (conn, _) = providerManager.CreateConnection(dataSource.Provider, dataSource.ConnectionString);
                    using (conn)
                    {
                        conn.Open();
                        // All four restriction slots are null. The helper below fills the second
                        // and third slots with schema and procedure name, so here no filter is
                        // applied.
                        var dataTable = ((IGetUnifiedSchema)conn).GetSchema("procedure parameters", new string[4]);
                        var procedureParameters = new Dictionary<string, Dictionary<string, ProcedureParametersType>>();
                        foreach (DataRow row in dataTable.Rows)
                        {
                            var procedureName = row["ProcedureName"].ToString();
                            var parameterName = row["ParameterName"].ToString();
                            // ParameterType is expected to hold a Type, and only its short name is
                            // kept. ParameterPosition is read as text and parsed as an integer
                            // further down.
                            var parameterType = ((Type)row["ParameterType"]).Name;
                            var parameterMode = row["ParameterMode"].ToString();
                            var parameterPosition = row["ParameterPosition"].ToString();
                            var schemaName = row["SchemaName"].ToString();
                            // Rows are grouped into a two-level dictionary: schema name, then
                            // procedure name. Both keys use exact, case-sensitive matching, so
                            // "dbo" and "DBO" become separate groups.
                            if (!procedureParameters.TryGetValue(schemaName, out var procedures))
                            {
                                procedures = new Dictionary<string, ProcedureParametersType>();
                                procedureParameters.Add(schemaName, procedures);
                            }
                            if (!procedures.TryGetValue(procedureName, out var procedure))
                            {
                                procedure = new ProcedureParametersType
                                {
                                    ProcedureSchema = schemaName,
                                    ProcedureName = procedureName,
                                    ProcedureParameters = new List<ProcedureParameterInfoType>()
                                };
                                procedures.Add(procedureName, procedure);
                            }
                            procedure.ProcedureParameters.Add(new ProcedureParameterInfoType
                            {
                                ParameterName = parameterName,
                                ParameterType = parameterType,
                                ParameterMode = parameterMode,
                                ParameterPosition = int.Parse(parameterPosition)
                            });
                        }
                        var result = new List<ProcedureParametersType>();
                        procedureParameters.Values.ToList().ForEach(procedures =>
                        {
                            procedures.Values.ToList().ForEach(procedure =>
                            {
                                // Parameters are sorted by position, ascending, by subtracting the
                                // positions. For example, positions 3, 1, 2 come out as 1, 2, 3.
                                procedure.ProcedureParameters.Sort((pre, next) =>
                                    pre.ParameterPosition - next.ParameterPosition);
                                result.Add(procedure);
                            });
                        });
                        return result;
                    }
                }
            );

            // Returns the parameter information for one named procedure in a stored data source. A
            // procedure without parameters still yields its name, because of the fallback in the
            // helper.
            Field<ProcedureParametersGraphType>(
                "procedureParameters",
                "Get parameter information of specified stored procedure in specified remote database.",
                new QueryArguments(
                    new QueryArgument<NonNullGraphType<StringGraphType>> { Name = "id", Description = "Id of datasource document." },
                    new QueryArgument<IntGraphType> { Name = "version", Description = "Version of datasource document. This is an optional parameter with default empty value meaning that the latest version of datasource document will be returned." },
                    new QueryArgument<StringGraphType> { Name = "procedureName", Description = "Name of stored procedure to query parameter schema with." },
                    new QueryArgument<StringGraphType> { Name = "schema", Description = "Name of database schema where the stored procedures is defined." }),
                context =>
                {
                    var queryContext = context.GetQueryContext();
                    var id = context.GetArgument<string>("id");
                    var version = context.GetArgument<int?>("version");
                    var procedureName = context.GetArgument<string>("procedureName");
                    var schema = context.GetArgument<string>("schema");
                    var session = queryContext.StorageSession;
                    if (string.IsNullOrEmpty(id)) context.Errors.Add(new ExecutionError("Invalid parameter."));
                    Revision<Document> docRevision = null;
                    try
                    {
                        docRevision = session.Get<Document>(id, version);
                    }
                    catch (RevisionNotFoundException)
                    {
                        context.Errors.Add(new ExecutionError("Document not found."));
                    }
                    catch (EntityNotFoundException)
                    {
                        context.Errors.Add(new ExecutionError("Document not found."));
                    }
                    catch (NoEntityPermissionException)
                    {
                        context.Errors.Add(new ExecutionError("Access denied."));
                    }
                    if (docRevision != null && !docRevision.Value.DocumentType.Equals(DataSourceConstants.DocumentType, StringComparison.OrdinalIgnoreCase))
                    {
                        context.Errors.Add(new ExecutionError("Wrong document type."));
                    }
                    if (context.Errors.Any()) return null;
                    // The attached definition supplies provider and connection string. The helper
                    // catches every failure and returns an empty table.
                    var linkedDataSource = session.GetAttachmentContent<Document, GrapeCity.Enterprise.Data.Abstraction.DataSourceDocument>(docRevision);
                    var dataTable = GetProcedureParameterDataTable(queryContext, linkedDataSource, schema, procedureName);
                    // Defaults cover the case of no rows at all: the procedure name stays empty
                    // and the schema stays as the caller passed it.
                    var procedureParameters = new ProcedureParametersType
                    {
                        ProcedureSchema = schema,
                        ProcedureName = "",
                        ProcedureParameters = new List<ProcedureParameterInfoType>()
                    };
                    foreach (DataRow row in dataTable.Rows)
                    {
                        // Every row overwrites the procedure name, so with several rows the last
                        // row's value is kept.
                        procedureParameters.ProcedureName = row["ProcedureName"].ToString();
                        if (row.Table.Columns.Contains("ProcedureSchema"))
                        {
                            procedureParameters.ProcedureSchema = row["ProcedureSchema"].ToString();
                        }
                        // When both schema columns exist, SchemaName wins over ProcedureSchema
                        // because it is checked after it.
                        if (row.Table.Columns.Contains("SchemaName"))
                        {
                            procedureParameters.ProcedureSchema = row["SchemaName"].ToString();
                        }
                        // Rows from the "procedures" fallback may not have a ParameterName column.
                        // They then set only the name and schema and add no parameter.
                        if (row.Table.Columns.Contains("ParameterName"))
                        {
                            var parameterName = row["ParameterName"].ToString();
                            // TypeSupplement is only read when that column exists. A value of
                            // "Date", in any case, overrides the CLR type name, just as in the
                            // column schema field.
                            var parameterType = row.Table.Columns.Contains("TypeSupplement") &&
                                                StringComparer.InvariantCultureIgnoreCase.Equals("Date",
                                                    row["TypeSupplement"])
                                ? "Date"
                                : ((Type)row["ParameterType"]).Name;
                            var parameterMode = row["ParameterMode"].ToString();
                            var parameterPosition = row["ParameterPosition"].ToString();
                            var param = new ProcedureParameterInfoType
                            {
                                ParameterName = parameterName,
                                ParameterType = parameterType,
                                ParameterMode = parameterMode,
                                ParameterPosition = int.Parse(parameterPosition)
                            };
                            procedureParameters.ProcedureParameters.Add(param);
                        }
                    }
                    // Parameters are ordered by position at the end, because the rows may arrive
                    // in any order.
                    procedureParameters.ProcedureParameters = procedureParameters.ProcedureParameters.OrderBy(param => param.ParameterPosition).ToList();
                    return procedureParameters;
                }
            );

            // Builds table and column definitions, plus optional preview rows, for a data source
            // given by connection string. The provider name is fixed in the resolver and never
            // comes from the client.
            Field<SchemaDefinitionGraphType>(
                "schemaDefinition",
                "Get the schema definition of a json data source from connection string. Only json data source has this schema definition.",
                new QueryArguments(
                    new QueryArgument<NonNullGraphType<StringGraphType>> { Name = "connectionString", DefaultValue = string.Empty },
                    new QueryArgument<BooleanGraphType> { Name = "withPreviewData", DefaultValue = false }),
                context =>
                {
                    var queryContext = context.GetQueryContext();
                    var providerName = "Excel";
                    var connectionString = context.GetArgument<string>("connectionString");
                    var withPreviewData = context.GetArgument<bool>("withPreviewData");
                    // An empty connection string, which is the argument's default, returns null
                    // without adding any error.
                    if (string.Empty.Equals(connectionString))
                    {
                        return null;
                    }
                    var providerManager = queryContext.Services.GetService<IProviderManager>();
                    var session = queryContext.StorageSession;
                    var schemaDefinition = new SchemaDefinition();
                    var list = schemaDefinition.Tables;
                    try
                    {
                        // The using declaration disposes the connection when the try block ends,
                        // on success or failure.
                        using var connection = providerManager.CreateConnection(providerName, connectionString).Item1;
                        connection.Open();
                        // GetSchema with no argument gives the table rows, and the first item of
                        // each row is used as the table name. The "columns" collection gives
                        // column rows.
                        var schema = connection.GetSchema();
                        var dt2 = connection.GetSchema("columns");
                        var colList = new List<DataColumn>();
                        var tableColMap = new Dictionary<string, List<DataColumn>>();
                        foreach (DataColumn dc in dt2.Columns)
                        {
                            colList.Add(dc);
                        }

                        foreach (DataRow dr in dt2.Rows)
                        {
                            // Column rows are grouped by the value in the fifth item. The first
                            // two items are used as the column name and its CLR type.
                            tableColMap.TryGetValue(dr.ItemArray[4] as string, out var cols);
                            if (cols == null)
                            {
                                cols = new List<System.Data.DataColumn>();
                                tableColMap.Add(dr.ItemArray[4] as string, cols);
                            }
                            cols.Add(new System.Data.DataColumn(dr.ItemArray[0] as string, (Type)dr.ItemArray[1]));
                        }

                        foreach (DataRow dr in schema.Rows)
                        {
                            var tabSchemaDefi = new TableShemaDefination();
                            var tableName = dr.ItemArray[0] as string;
                            tabSchemaDefi.OriginTableName = tableName;
                            tabSchemaDefi.NewTableName = tableName;
                            // A table with no matching column group gets an empty column list
                            // instead of failing.
                            tableColMap.TryGetValue(tableName, out var dcs);
                            
                            foreach (DataColumn dc in dcs ?? new List<DataColumn>())
                            {
                                var colSchemaDefi = new ColumnSchemaDefinition();
                                colSchemaDefi.OriginColumnName = dc.ColumnName;
                                colSchemaDefi.NewColumnName = dc.ColumnName;
                                // Columns whose CLR type name is "Double" are reported with the
                                // String member of the data type enum. All other types keep their
                                // CLR short name.
                                colSchemaDefi.DataType = "Double".Equals(dc.DataType.Name) ? ColummnSchemaDefinitionDataType.String.ToString() : dc.DataType.Name;
                                tabSchemaDefi.Columns.Add(colSchemaDefi);
                            }
                            list.Add(tabSchemaDefi);
                            if (withPreviewData)
                            {
                                var cmd = connection.CreateCommand();
                                var provider = providerManager.GetProviderInfo(providerName);
                                // Preview reads at most 100 rows per table. The table name is
                                // quoted with the provider's own quoting function before being put
                                // into the SQL text.
                                cmd.CommandText = $"select * from {provider.FuncQuoteTableName(string.Empty, tableName, default)} limit {100}";
                                var reader = cmd.ExecuteReader();
                                var fieldCount = reader.FieldCount;
                                while (reader.Read())
                                {
                                    var rowData = new RowData();
                                    for (int i = 0; i < fieldCount; i++)
                                    {
                                        var fieldValue = reader.GetValue(i);
                                        // Each field value passes through the rounding helper
                                        // before being added to the row.
                                        rowData.Data.Add(DateTimeRoundingHelper.RoundIfIsDatetimeValue(fieldValue));
                                    }
                                    tabSchemaDefi.Rows.Add(rowData);
                                }
                            }

                        }
                    }
                    catch (GcException exception)
                    {
                        // A GcException is reported with its own error code and inner exception.
                        context.Errors.Add(new CustomGraphQLExecutionError(exception.ErrorCode, exception.InnerException));
                        return null;
                    }
                    catch (Exception e)
                    {
                        // A GcException wrapped as the inner exception of another exception is
                        // unwrapped and reported with its code and message. Anything else gets a
                        // generic error that carries the exception.
                        if (e.InnerException is GcException gcException)
                        {
                            context.Errors.Add(new CustomGraphQLExecutionError(gcException.ErrorCode, gcException.Message));
                            return null;
                        }
                        context.Errors.Add(new CustomGraphQLExecutionError("Get excel schema failed.", e));
                        return null;
                    }
                    return schemaDefinition;
                });
        }

        /// <summary>
        /// Reads parameter metadata for one procedure, restricted by schema and procedure name. If
        /// there are no parameter rows, it falls back to the procedure's own row so a procedure
        /// without parameters is still found.
        /// </summary>
        private static DataTable GetProcedureParameterDataTable(IQueryContext queryContext, GrapeCity.Enterprise.Data.Abstraction.DataSourceDocument datasourceModel, string schema, string procedureName)
        {
            DataTable dataTable;
            try
            {
                var providerManager = queryContext.Services.GetRequiredService<IProviderManager>();
                var (conn, _) = providerManager.CreateConnection(datasourceModel.Provider, datasourceModel.ConnectionString);
                using (conn)
                {
                    conn.Open();
                    // The restriction array places the schema in the second slot and the procedure
                    // name in the third, leaving the first and fourth slots null.
                    dataTable = ((IGetUnifiedSchema)conn).GetSchema("procedure parameters", new [] { null, schema, procedureName, null });
                    if (dataTable.Rows.Count == 0)
                    {
                        // The fallback query uses the same restrictions against the "procedures"
                        // collection. Its rows may lack the parameter columns, which the caller
                        // checks for.
                        dataTable = ((IGetUnifiedSchema)conn).GetSchema("procedures", new [] { null, schema, procedureName, null });
                    }
                }
            }
            catch
            {
                // Any failure, including creating or opening the connection, gives an empty table,
                // so the caller returns a result with no parameters instead of an error.
                dataTable = new DataTable();
            }

            return dataTable;
        }
    }



}
