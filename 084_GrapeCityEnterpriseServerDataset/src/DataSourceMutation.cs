/*
 * Exposes data-source mutations over GraphQL: adding a data source, testing a connection, and
 * updating a data source. Each resolver follows the same path. It reads its arguments from the
 * resolve context and fetches IDataSourceAPIService from the per-request query context. It then
 * passes a view model to the service and turns the service result into a return value. If the
 * service reports errors, those errors are copied into context.Errors as
 * CustomGraphQLExecutionError entries and the resolver returns null.
 */
using GrapeCity.Enterprise.Data.Abstraction;
using Grapecity.Enterprise.Server.Dataset.Services;
using GraphQL;
using GraphQL.Types;
using Grapecity.Enterprise.Server.GraphQL;
using Grapecity.Enterprise.Server.Dataset.Controllers.GraphQL;
using System.Linq;
using Microsoft.Extensions.DependencyInjection;

namespace Grapecity.Enterprise.Server.Dataset
{
    /// <summary>
    /// Root object type for mutations; every field is wired up in the constructor, so the schema
    /// only sees fields added there.
    /// </summary>
    public class DataSourceMutation: ObjectGraphType
    {
        /// <summary>
        /// The lambdas registered here run once per resolved field, not at construction, so they
        /// must take everything they need from the resolve context.
        /// </summary>
        public DataSourceMutation()
        {
            this.Name = "DataSourceMutation";
            // addDatasource uses the synchronous Field overload, so its resolver must return the
            // value directly rather than a Task.
            this.Field<DataSourceGraphType>(
                "addDatasource",
                "Create a new datasource by specified connection string and parameters. Data is the core of Cyravex Enterprise and the datasource is the source of the data. Cyravex Enterprise supports multiple datasources, including relational databases(e.g.: Oracle, SQLServer, MySQL, Postgre, and so far) and other non-relational datasources. In addition, you can also import your data by uploading existing files, such as Csv, Json, Excel, and Xml format files. Please notice that excel files only support 'xlsx' format and when using the Excel datasource, if a duplicate column is detected, only the column that appears for the first time will be retained and the data on the duplicate column will be discarded. For relational databases, the core of the datasource is the database connection string. ",
                new QueryArguments(
                    new QueryArgument<NonNullGraphType<StringGraphType>> { Name = "name", Description = "Datasource name" },
                    new QueryArgument<NonNullGraphType<StringGraphType>> { Name = "provider", Description = "Datasource provider name, e.g.: Json, Excel, MongDB, MySql..." },
                    new QueryArgument<NonNullGraphType<StringGraphType>> { Name = "connectionString", Description = "Datasource connection string" },
                    new QueryArgument<NonNullGraphType<BooleanGraphType>> { Name = "useAdvancedConfig", Description = "Indicates whether datasource designer should show advanced configuration panel when this datasorce is being edited." },
                    new QueryArgument<NonNullGraphType<BooleanGraphType>> { Name = "extractInDatabase", Description = "Whether this datasource will be extracted into database once uploaded. Only local-file datasources(local-file JSON, local-file Excel, local-file XML, etc.) can support this option." },
                    new QueryArgument<StringGraphType> { Name = "mappingConfig", Description = "Datasource can use the mapping configuration to change the display name about tables and columns.", DefaultValue = "" }
                    ),
                context =>
                {
                    // The query context carries both the caller identity (User) and the request's
                    // service provider (Services), and all three resolvers depend on both.
                    var queryContext = context.GetQueryContext();
                    // The role check runs before any argument is read or any service is called. An
                    // unauthorized caller gets error 100010 and a null field, and no data source
                    // is created.
                    if (!queryContext.User.IsInRole("create-data-source"))
                    {
                        context.Errors.Add(new CustomGraphQLExecutionError(100010, "You don't have permission to create data source.", null));
                        return null;
                    }
                    var name = context.GetArgument<string>("name");
                    var provider = context.GetArgument<string>("provider");
                    // The false fallback applies only if the argument is missing; the schema
                    // declares it non-null, so a valid request always supplies it.
                    var useAdvancedConfig = context.GetArgument<bool>("useAdvancedConfig", false);
                    var extractInDatabase = context.GetArgument<bool>("extractInDatabase", false);
                    var connectionString = context.GetArgument<string>("connectionString");
                    // When the client omits mappingConfig, the schema default of an empty string
                    // is used, so the model receives "" rather than null.
                    var mappingConfig = context.GetArgument<string>("mappingConfig");
                    var dataSourceAPIService = queryContext.Services.GetService<IDataSourceAPIService>();

					var model = new AddDataSourceViewModel
                    {
                        Name = name,
						Provider = provider,
						ConnectionString = connectionString,
                        UseAdvancedConfig = useAdvancedConfig,
						ExtractInDatabase = extractInDatabase,
                        MappingConfig = mappingConfig
                    };
                    // Blocks until the service call finishes, because this resolver is
                    // synchronous; any exception from the task surfaces wrapped in an
                    // AggregateException.
                    var result = dataSourceAPIService.AddDataSourceAsync(model).Result;
					// Success means the error collection is completely empty. A single error of
					// any kind sends the resolver down the null-returning branch.
					if (!result.Errors.Any())
					{
						// Item1 and Item2 are passed straight through. Item3 is treated as a
						// provider name and wrapped in a new DataSourceDocument, so the returned
						// document has only Provider set.
						return new DataSourceViewModel(result.Data.Item1, result.Data.Item2,
							new DataSourceDocument() { Provider = result.Data.Item3 }, null);
					}
					else
					{
						// Each service error maps to at most one GraphQL error. A non-zero numeric
						// Code wins. Otherwise a non-empty GcErrorCode is used. An error with Code
						// 0 and no GcErrorCode adds nothing, so the client may see null with fewer
						// errors than the service reported.
						result.Errors.ForEach(err =>
						{
							if (err.Code != 0)
							{
								context.Errors.Add(new CustomGraphQLExecutionError(err.Code, err.Message, err.Context));
							}
							else
							{
								if (!string.IsNullOrEmpty(err.GcErrorCode))
								{
									context.Errors.Add(new CustomGraphQLExecutionError(err.GcErrorCode, err.Message, err.Context));
								}
							}
						});
						// Returning null together with the added errors yields a null field plus
						// an errors array in the GraphQL response.
						return null;
					}
                }
            );
			// testConnection is registered with FieldAsync, so its resolver awaits the service
			// instead of blocking on Result.
			this.FieldAsync<StringGraphType>(
			"testConnection",
			"Test if a connection can be successfully made by given provider name and connection string. Syntax error: the datasource can create. If you want to know more about datasource, please see the 'addDataSource' API description.",
			new QueryArguments(
				new QueryArgument<NonNullGraphType<StringGraphType>> { Name = "provider", Description = "Datasource provider name." },
				new QueryArgument<NonNullGraphType<StringGraphType>> { Name = "connectionString", Description = "Datasource connection string." }
				),
			async context =>
			{
				var queryContext = context.GetQueryContext();
				var dataSourceAPIService = queryContext.Services.GetService<IDataSourceAPIService>();
				var connectionString = context.GetArgument<string>("connectionString");
				var provider = context.GetArgument<string>("provider");

				// Only provider and connection string are sent, so no data source record is
				// involved in the test.
				var result = await dataSourceAPIService.TestConnectionAsync(new TestConnectionViewModel
				{
					ConnectionString = connectionString,
					Provider = provider
				});
				if (!result.Errors.Any())
				{
					// Whatever string the service returns as Data becomes the field value
					// unchanged.
					return result.Data;
				}
				else
				{
					// Uses the same precedence as addDatasource: numeric Code first, then
					// GcErrorCode, otherwise the error is skipped.
					result.Errors.ForEach(err =>
					{
						if (err.Code != 0)
						{
							context.Errors.Add(new CustomGraphQLExecutionError(err.Code, err.Message, err.Context));
						}
						else
						{
							if (!string.IsNullOrEmpty(err.GcErrorCode))
							{
								context.Errors.Add(new CustomGraphQLExecutionError(err.GcErrorCode, err.Message, err.Context));
							}
						}
					});
					return null;
				}
			});

            // updateDatasource takes the same arguments as addDatasource plus the id of the data
            // source to change, and all except mappingConfig are required.
            this.Field<DataSourceGraphType>(
                "updateDatasource",
                "Update a specified datasource. If you want to know more about datasource, please see the 'addDataSource' API description.",
                new QueryArguments(
                    new QueryArgument<NonNullGraphType<StringGraphType>> { Name = "id", Description = "Id of the datasource to be updated." },
                    new QueryArgument<NonNullGraphType<StringGraphType>> { Name = "name", Description = "New datasource name." },
                    new QueryArgument<NonNullGraphType<StringGraphType>> { Name = "provider", Description = "New datasource provider name." },
                    new QueryArgument<NonNullGraphType<StringGraphType>> { Name = "connectionString", Description = "New connection string of the datasource." },
                    new QueryArgument<NonNullGraphType<BooleanGraphType>> { Name = "useAdvancedConfig", Description = "Whether to show advanced configuration panel when datasource is being edited in datasource designer." },
                    new QueryArgument<NonNullGraphType<BooleanGraphType>> { Name = "extractInDatabase", Description = "Whether to extract datasource into database once the datasource is updated. This option work on only local-file types of data provider (local-file JSON, local-file XML, local-file Excel, etc.)." },
                    new QueryArgument<StringGraphType> { Name = "mappingConfig", Description = "Datasource can use the mapping configuration to change the display name about tables and columns.", DefaultValue = ""}
                ),
                context =>
                {
                    var queryContext = context.GetQueryContext();
                    var id = context.GetArgument<string>("id");
                    var name = context.GetArgument<string>("name");
                    var provider = context.GetArgument<string>("provider");
                    var useAdvancedConfig = context.GetArgument<bool>("useAdvancedConfig", false);
                    var connectionString = context.GetArgument<string>("connectionString");
                    var extractInDatabase = context.GetArgument<bool>("extractInDatabase", false);
                    // As in addDatasource, an omitted mappingConfig arrives as the schema default
                    // of an empty string.
                    var mappingConfig =context.GetArgument<string>("mappingConfig");
					var dataSourceAPIService = queryContext.Services.GetService<IDataSourceAPIService>();
					var model = new UpdateDataSourceViewModel
                    {
                        Id = id,
                        Name = name,
						Provider = provider,
                        UseAdvancedConfig = useAdvancedConfig,
                        ConnectionString = connectionString,
                        ExtractInDatabase = extractInDatabase,
                        MappingConfig = mappingConfig,
                    };
					// Blocks on the service task for the same reason as addDatasource: the
					// resolver is synchronous.
					var result = dataSourceAPIService.UpdateDataSourceAsync(model).Result;
					if (!result.Errors.Any())
					{
						// Unlike addDatasource, Item3 is passed to DataSourceViewModel as is
						// instead of being wrapped in a new DataSourceDocument, so the update
						// result supplies that object directly.
						return new DataSourceViewModel(result.Data.Item1, result.Data.Item2, result.Data.Item3, null);
					}
					else
					{
						// Same error mapping as the other two resolvers; a change to the rule must
						// be repeated in all three places to keep responses consistent.
						result.Errors.ForEach(err =>
						{
							if (err.Code != 0)
							{
								context.Errors.Add(new CustomGraphQLExecutionError(err.Code, err.Message, err.Context));
							}
							else
							{
								if (!string.IsNullOrEmpty(err.GcErrorCode))
								{
									context.Errors.Add(new CustomGraphQLExecutionError(err.GcErrorCode, err.Message, err.Context));
								}
							}
						});
						return null;
					}
				}
            );
        }
    }
}
