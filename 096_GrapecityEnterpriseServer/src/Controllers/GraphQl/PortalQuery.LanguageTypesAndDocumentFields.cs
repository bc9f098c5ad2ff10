/*
 * Defines the GraphQL output type for language packages and its backing model, plus a draft
 * revision shape. It also registers root query fields for the current user, the loaded plugins, a
 * filtered and paged document list, and a matching document count. The document list and the count
 * build the same storage query: pick live or soft-deleted documents, drop those hidden on mobile
 * when the request is mobile, keep only the requested types, then apply the license filter from
 * the HTTP context. Only the list then orders and pages that query before materializing it. Each
 * private method adds its fields only when called.
 */
using System;
using System.Linq;
using GraphQL;
using GraphQL.Types;
using Microsoft.Extensions.DependencyInjection;
using Grapecity.Enterprise.Server.GraphQL;
using Grapecity.Enterprise.Server.Plugins;
using Grapecity.Enterprise.Server.Storage;
using GrapeCity.Enterprise.Storage.Facade;
using GrapeCity.Enterprise.Storage.Extension;

namespace Grapecity.Enterprise.Server.Controllers.GraphQl
{
	public partial class PortalQuery : ObjectGraphType
	{
		#region "model"

		/// <summary>
		/// Maps each model property to a non-null GraphQL field. The product version field is
		/// exposed under the capitalized name "ProductVersion", while the other fields use camel
		/// case.
		/// </summary>
		public class LanguageType : ObjectGraphType<LanguagePackageGraphModel>
		{
			public LanguageType()
			{
				this.Field<NonNullGraphType<StringGraphType>>(name: "id", resolve: (x) => x.Source.Id);
				this.Field<NonNullGraphType<StringGraphType>>(name: "languageCode", resolve: (x) => x.Source.LanguageCode );
				this.Field<NonNullGraphType<StringGraphType>>(name: "name", resolve: (x) => x.Source.Name );
				this.Field<NonNullGraphType<StringGraphType>>(name: "supportModules", resolve: (x) => x.Source.SupportModules );
				this.Field<NonNullGraphType<StringGraphType>>(name: "displayName", resolve: (x) => x.Source.DisplayName );
				this.Field<NonNullGraphType<StringGraphType>>(name: "author", resolve: (x) => x.Source.Author );
				this.Field<NonNullGraphType<StringGraphType>>(name: "version", resolve: (x) => x.Source.Version );
				this.Field<NonNullGraphType<StringGraphType>>(name: "ProductVersion", resolve: (x) => x.Source.ProductVersion );
				this.Field<NonNullGraphType<BooleanGraphType>>(name: "isBuiltin", resolve: (x) => x.Source.IsBuiltin );
			}
		}

		public class LanguagePackageGraphModel
		{
			public string Id { get; set; } = string.Empty;
			public string Name { get; set; }
			public string LanguageCode { get; set; }
			public string SupportModules { get; set; }
			public bool IsBuiltin { get; set; }
			public string DisplayName { get; set; } = string.Empty;
			public string Author { get; set; } = string.Empty;
			public string Version { get; set; } = string.Empty;
			public string ProductVersion { get; set; } = string.Empty;

			/// <summary>
			/// Every package built through this constructor is marked built-in, keeps an empty Id,
			/// and gets SupportModules "All" unless another value is passed.
			/// </summary>
			public LanguagePackageGraphModel(string name, string languageCode, string supportModules = "All")
			{
				this.Id = string.Empty;
				this.Name = name;
				this.LanguageCode = languageCode;
				this.SupportModules = supportModules;
				this.IsBuiltin = true;
			}
		}

		/// <summary>
		/// A revision shape that adds an attachment id to the usual audit fields: creator,
		/// modifier, timestamps, version and comment.
		/// </summary>
		public class DraftRevision<T> : GrapeCity.Enterprise.Storage.Facade.Revision<T>
		{
			public string RefId { get; set; }
			public DateTime Created { get; set; }
			public string CreatedBy { get; set; }
			public string ModifiedBy { get; set; }
			public DateTime Modified { get; set; }
			public int Version { get; set; }
			public string Comment { get; set; }
			public T Value { get; set; }
			public string AttachmentId { get; set; }
		}

		#endregion 







		#region "queries"


		private void getUser()
		{
			
			Field<NonNullGraphType<UserType>>
				(
				  name: "user",
				  description: "get current user",
				  resolve: context =>
				  {
					  var qc = context.GetQueryContext();
					  // Blocks on the asynchronous user lookup through .Result, then pairs the
					  // fetched info with the session's current user.
					  var result = UserType.GetUserInfoAsync(qc.StorageSession).Result;
					  var dbUser = new DbUser(qc.StorageSession.CurrentUser, result);
					  return dbUser;
				  }
				);
		}

		private void getPlugins()
		{

			Field<ListGraphType<PluginType>>
			(
				name: "plugins",
				resolve: (context) =>
				{
					var qc = context.GetQueryContext();
					// The plugin repository is resolved from the request's service provider, and
					// its plugins are copied into an array for the response.
					var pr = qc.Services.GetService<PluginRepository>();
					var plugins = pr.Plugins;
					var result = plugins.ToArray();
					return result;
				}
			);
		}

		private void getDocumentsAsync()
		{

			Field<ListGraphType<DocumentType>>(
				name: "documents",
				arguments: new QueryArguments
				(
					new QueryArgument<StringGraphType> { Name = "types" },
					new QueryArgument<BooleanGraphType> { Name = "deleted" },
					new QueryArgument<StringGraphType> { Name = "orderby" },
					new QueryArgument<IntGraphType> { Name = "limit" },
					new QueryArgument<IntGraphType> { Name = "offset" },
					new QueryArgument<StringGraphType> { Name = "lng", DefaultValue = "en-US" }
				),
				resolve: context =>
				{
					// A null or empty argument gives an empty array, which disables type
					// filtering; for example, "report,,chart" yields ["report", "chart"].
					var types = (context.GetArgument<string>("types") ?? string.Empty).Split(',', StringSplitOptions.RemoveEmptyEntries);
					var orderby = context.GetArgument<string>("orderby");
					var lng = context.GetArgument<string>("lng");
					// -1 marks an absent limit or offset, so paging steps are skipped; an offset
					// of 0 still passes the check and skips nothing.
					var limit = context.GetArgument<int>("limit", -1);
					var offset = context.GetArgument<int>("offset", -1);
					var deleted = context.GetArgument<bool>("deleted");
					var qc = context.GetQueryContext() as QueryContext;
					var isMobile = qc.IsMobileRequest;
					var session = qc.StorageSession;

					IQueryable<Envelope<Document>> query = deleted ? session.QuerySoftDeleted<Document>() : session.Query<Document>();
					// Uses != true so that documents whose HideOnMobile is null still count as
					// visible on mobile.
					query = query.Where(doc => (isMobile == false || doc.Value.HideOnMobile != true)
						&& (types.Length == 0 || types.Contains(doc.Value.DocumentType)));
					query = LicenseDocFilter.ApplyExtFilter(query, qc.HttpContext);

					if (!string.IsNullOrWhiteSpace(orderby))
					{
						// Appends "-created" as a final sort key unless it is already present, so
						// "name" becomes "name,-created". The check matches any substring
						// "created".
						if (!orderby.Contains("created"))
						{
							orderby = string.Join(',', orderby, "-created");
						}
						query = OrderDocuments(lng, orderby, session, query);
					}

					// Skip runs before Take, so offset 20 with limit 10 returns the 21st through
					// 30th documents of the ordered query.
					if (offset > -1)
					{
						query = query.Skip(offset);
					}

					if (limit > -1)
					{
						query = query.Take(limit);
					}

					return query.ToArray();
				});

			// Applies the same deleted, mobile, type and license filters as "documents" but
			// ignores ordering and paging, so a client can get the total for paging.
			Field<IntGraphType>(
				name: "documentsCount",
				arguments: new QueryArguments
				(
					new QueryArgument<StringGraphType> { Name = "types" },
					new QueryArgument<BooleanGraphType> { Name = "deleted" }
				),
				resolve: context =>
				{
					var typesArg = context.GetArgument<string>("types");
					var deleted = context.GetArgument<bool>("deleted");
					var types = (typesArg ?? string.Empty).Split(',', StringSplitOptions.RemoveEmptyEntries);
					var qc = context.GetQueryContext() as QueryContext;
					var isMobile = qc.IsMobileRequest;
					var session = qc.StorageSession;

					IQueryable<Envelope<Document>> query = deleted ? session.QuerySoftDeleted<Document>() : session.Query<Document>();
					query = query.Where(doc => (isMobile == false || doc.Value.HideOnMobile != true)
						&& (types.Length == 0 || types.Contains(doc.Value.DocumentType)));
					query = LicenseDocFilter.ApplyExtFilter(query, qc.HttpContext);

					// Count runs the query against storage and returns a single number instead of
					// loading the documents.
					return query.Count();
				});
		}

		#endregion
	}
}
