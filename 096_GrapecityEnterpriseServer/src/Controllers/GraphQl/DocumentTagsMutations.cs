/*
 * Registers the GraphQL mutations that link documents to tags (categories) and maintain the tag
 * tree: tagging and untagging a document, adding, updating, deleting and moving tags, and changing
 * the categories of many documents at once. Every resolver reads its arguments and adds each
 * validation failure to context.Errors. If any error was recorded it returns null; otherwise it
 * changes data through the request's storage session and commits with ApplyChanges. Private
 * helpers do the shared work: IsNameExist checks sibling names, IsTagOrAncestor blocks cycles in
 * the hierarchy, and the two "WithoutApplyChanges" helpers only queue changes so changeCategories
 * can commit once. GetSubOrganizations asks the configured identity server for sub-organizations
 * through one static HttpClient.
 */
using GraphQL;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Net.Http;
using System.Security.Claims;
using GraphQL.Types;
using GrapeCity.Enterprise.Identity.Utility;
using GrapeCity.Enterprise.Storage.Extension;
using GrapeCity.Enterprise.Storage.Facade;
using Microsoft.CSharp.RuntimeBinder;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using Grapecity.Enterprise.Server.GraphQL;
using Grapecity.Enterprise.Server.Helpers;
using Grapecity.Enterprise.Server.Storage;
namespace Grapecity.Enterprise.Server.Controllers.GraphQl;

public class DocumentTagsMutations : ObjectGraphType
{
	/// <summary>
	/// Deserialization target for the sub-organization list returned by the identity server; addTag
	/// only compares its Id against the requested organization.
	/// </summary>
	private class TenantBizModel
	{
		public string Id { get; set; }

		public string Name { get; set; }

		public string Path { get; set; }
	}

	/// <summary>
	/// Comparison key passed to IsNameExist. Name holds either a tag name or a URL name, depending
	/// on the caller, and moveTag rewrites Name in place while it searches for a free name.
	/// </summary>
	private class ObjForIsNameExist
	{
		public ObjForIsNameExist()
		{
		}

		public ObjForIsNameExist(string name, string createdBy, string organizationId, bool isPersonal)
		{
			Name = name;
			CreatedBy = createdBy;
			OrganizationId = organizationId;
			IsPersonal = isPersonal;
		}

		public string Name { get; set; }

		public string CreatedBy { get; set; }

		public string OrganizationId { get; set; }

		public bool IsPersonal { get; set; }
	}

	/// <summary>
	/// Each Field call below registers one mutation whose resolve lambda runs once per request,
	/// using the storage session from that request's query context.
	/// </summary>
	public DocumentTagsMutations()
	{
		Field<StringGraphType>(
			"tagDocument",
			description: "Move a document into the favorite category.",
			arguments: new QueryArguments(
				new QueryArgument<NonNullGraphType<StringGraphType>>
				{ Name = "tagId", Description = "Favorite category id." },
				new QueryArgument<NonNullGraphType<StringGraphType>>
				{ Name = "documentId", Description = "Document id to be moved." }
			),
			resolve: context =>
			{
				// Both arguments are checked before returning, so a caller with several problems
				// gets every error in one response.
				string documentId = context.GetArgument<string>("documentId");
				string tagId = context.GetArgument<string>("tagId");
				if (string.IsNullOrWhiteSpace(documentId))
				{
					context.Errors.Add(new CustomGraphQLExecutionError((int)ErrorCode20002.Parameter_Not_Set,
						"{parameter} is a required parameter.",
						new Dictionary<string, dynamic>() { { "parameter", "documentId" } }));
				}

				if (string.IsNullOrWhiteSpace(tagId))
				{
					context.Errors.Add(new CustomGraphQLExecutionError((int)ErrorCode20002.Parameter_Not_Set,
						"{parameter} is a required parameter.",
						new Dictionary<string, dynamic>() { { "parameter", "tagId" } }));
				}

				// The lookups still run when an id is blank; the accumulated errors are only acted
				// on at the Errors.Any() check below.
				var queryContext = context.GetQueryContext();
				var session = queryContext.StorageSession;
				var tag = session.Query<Tag>().FirstOrDefault(t => t.Id == tagId);
				if (tag == null)
				{
					context.Errors.Add(new CustomGraphQLExecutionError((int)ErrorCode20002.Not_Exist_Document,
						"Document not found.", null));
				}

				var document = session.Query<Document>().FirstOrDefault(d => d.Id == documentId);
				if (document == null)
				{
					context.Errors.Add(new CustomGraphQLExecutionError((int)ErrorCode20002.Not_Exist_Document_By_Id,
						"Document not found.", null));
				}

				if (context.Errors.Any())
				{
					return null;
				}

				// Linking is idempotent: a DocumentTag is added only if this document has no link
				// to this tag yet, and "success" is returned either way.
				var exists = session.Query<DocumentTag>().Where(dt => dt.Value.DocumentId == documentId).ToList();
				if (!exists.Any(t => t.Value.TagId == tagId))
				{
					session.Add(new DocumentTag { DocumentId = documentId, TagId = tagId });
					// Commits only when a link was actually queued.
					session.ApplyChanges();
				}

				return "success";
			}
		);

		Field<StringGraphType>(
			"untagDocument",
			description: "Remove a document from favorite category.",
			arguments: new QueryArguments(
				new QueryArgument<NonNullGraphType<StringGraphType>>
				{ Name = "tagId", Description = "Favorite category id." },
				new QueryArgument<NonNullGraphType<StringGraphType>>
				{ Name = "documentId", Description = "Document id to be removed." }
			),
			resolve: context =>
			{
				// Unlike tagDocument, this does not check that the tag or document exists; an
				// unknown pair simply deletes nothing.
				string documentId = context.GetArgument<string>("documentId");
				string tagId = context.GetArgument<string>("tagId");
				if (string.IsNullOrWhiteSpace(documentId))
				{
					context.Errors.Add(new CustomGraphQLExecutionError((int)ErrorCode20002.Parameter_Not_Set,
						"{parameter} is a required parameter.",
						new Dictionary<string, dynamic>() { { "parameter", "documentId" } }));
				}

				if (string.IsNullOrWhiteSpace(tagId))
				{
					context.Errors.Add(new CustomGraphQLExecutionError((int)ErrorCode20002.Parameter_Not_Set,
						"{parameter} is a required parameter.",
						new Dictionary<string, dynamic>() { { "parameter", "tagId" } }));
				}

				if (context.Errors.Any())
				{
					return null;
				}

				var queryContext = context.GetQueryContext();
				var session = queryContext.StorageSession;
				// Every link between the document and the tag is removed, so duplicate links are
				// cleared too, and the commit runs only if at least one delete was queued.
				var exists = session.Query<DocumentTag>().Where(dt => dt.Value.DocumentId == documentId).ToList();
				var changed = false;
				foreach (var docTag in exists)
				{
					if (docTag.Value.TagId == tagId)
					{
						session.Delete(docTag);
						changed = true;
					}
				}

				if (changed)
				{
					session.ApplyChanges();
				}

				return "success";
			}
		);

		Field<TagType>(
			"addTag",
			description:
			"Add a new tag by specified parameters. Here tag is actually a category,  where \"category\" refers to \"directory\". The portal directory displays the directory structure in the system portal website.",
			arguments: new QueryArguments(
				new QueryArgument<NonNullGraphType<StringGraphType>>
				{ Name = "name", Description = "Tag name." },
				new QueryArgument<NonNullGraphType<StringGraphType>>
				{ Name = "urlName", Description = "The parameter is temporarily meaningless." },
				new QueryArgument<NonNullGraphType<IntGraphType>>
				{ Name = "order", Description = "Tag order index." },
				new QueryArgument<StringGraphType>
				{ Name = "parentId", Description = "Parent tag id." },
				new QueryArgument<StringGraphType>
				{ Name = "iconCssClass", Description = "Icon css class name." },
				new QueryArgument<StringGraphType> { Name = "color", Description = "Tag color." },
				new QueryArgument<BooleanGraphType>
				{
					Name = "isPersonal", Description = "Whether the tag belongs to an individual."
				},
				new QueryArgument<StringGraphType>
				{
					Name = "organizationId",
					Description = "The organization Id which the tag belongs to."
				},
				new QueryArgument<ListGraphType<AccessEntryInputType>>
				{ Name = "grant", Description = "The collection of permissions to be granted." }
			),
			resolve: context =>
			{
				// addTag validates the name, URL name and organization scope, then checks for
				// duplicates among siblings before creating the tag and its permissions.
				var tagName = context.GetArgument<string>("name");
				var tagUrlName = context.GetArgument<string>("urlName");
				int order = context.GetArgument<int>("order");
				var organizationId = context.GetArgument<string>("organizationId");
				var queryContext = context.GetQueryContext();
				var session = queryContext.StorageSession;
				var configuration = queryContext.Services.GetService<IConfiguration>();
				// Trailing slashes are trimmed so the request path appended in GetSubOrganizations
				// does not produce a double slash; the value is null when the setting is missing.
				var identityServerUrl = configuration["IdentityServer:Url"]?.TrimEnd('/');
				// isPersonal is optional, so an omitted value reads as false and the tag is
				// treated as shared.
				var isPersonal = context.GetArgument<bool>("isPersonal");
				if (string.IsNullOrWhiteSpace(tagName))
				{
					context.Errors.Add(new CustomGraphQLExecutionError((int)ErrorCode20002.Parameter_Not_Set,
						"{parameter} is a required parameter.",
						new Dictionary<string, dynamic>() { { "parameter", "name" } }));
				}

				if (tagName != null && tagName.StartsWith('$'))
				{
					context.Errors.Add(new CustomGraphQLExecutionError((int)ErrorCode20002.Tag_Format_Error,
						"TagName cannot start with \"$\"",
						new Dictionary<string, dynamic>() { { "tagName", tagName } }));
				}

				if (string.IsNullOrWhiteSpace(tagUrlName))
				{
					context.Errors.Add(new CustomGraphQLExecutionError((int)ErrorCode20002.Parameter_Not_Set,
						"{parameter} is a required parameter.",
						new Dictionary<string, dynamic>() { { "parameter", "url" } }));
				}

				// Personal tag: a superuser may target the global tenant or their own
				// organization, and any other user may pass only an empty id or their own. Shared
				// tag by a non-superuser: the caller needs an organization-admin role and must
				// target their own organization or one of its sub-organizations. Shared tags
				// created by a superuser skip this check.
				var invalidOrganization = false;
				var isAdmin = session.CurrentUser.IsSuperUser();
				var currentOrgId = session.CurrentUser.GetOrganizationId();
				if (isPersonal)
				{
					if (isAdmin && !Util.IsGlobalTenant(organizationId) && currentOrgId != organizationId)
					{
						invalidOrganization = true;
					}
					else if (!isAdmin && !string.IsNullOrEmpty(organizationId) && currentOrgId != organizationId)
					{
						invalidOrganization = true;
					}

					// An empty organization on a personal tag defaults to the caller's own
					// organization.
					if (string.IsNullOrEmpty(organizationId))
					{
						organizationId = currentOrgId;
					}
				}
				else if (!isAdmin)
				{
					// True when no "role" claim ends with "$orgadmin", meaning the caller is not
					// an organization admin anywhere.
					if (queryContext.User.Claims.All(c => c.Type != "role" || !c.Value.EndsWith("$orgadmin")))
					{
						invalidOrganization = true;
					}
					else if (currentOrgId != organizationId)
					{
						// currentOrgId != orgId
						var subOrgs = GetSubOrganizations(queryContext as QueryContext, identityServerUrl, currentOrgId);
						var subOrg = subOrgs?.FirstOrDefault(org => org.Id == organizationId);
						if (subOrg == null)
						{
							invalidOrganization = true;
						}
					}
				}

				if (invalidOrganization)
				{
					context.Errors.Add(new CustomGraphQLExecutionError((int)ErrorCode20002.Organization_Not_Eexist,
						"Organization id is invalid.", null));
				}

				if (context.Errors.Any())
				{
					return null;
				}

				// The reserved-name check runs only after the earlier errors have been returned,
				// and it returns on its own.
				if (tagName != null && TagsHelper.IsSystemReservedTagName(tagName))
				{
					context.Errors.Add(new CustomGraphQLExecutionError((int)ErrorCode20002.Tag_Is_Reserved,
						"Can not use system reserved tag name '{name}'.",
						new Dictionary<string, dynamic>() { { "name", tagName } }));
					return null;
				}

				var parentId = context.GetArgument<string>("parentId");
				var color = context.GetArgument<string>("color");
				// The global tenant is stored as a null OrganizationId, which IsNameExist treats
				// as matching any organization for shared root tags.
				if (Util.IsGlobalTenant(organizationId))
				{
					organizationId = null;
				}

				// The literal string "null" and an empty string both mean "create at the root".
				if (parentId is "null" or "")
				{
					parentId = null;
				}

				// One query loads the new tag's future siblings plus the parent itself (matched by
				// Id), so the parent's existence can be checked from the same list.
				var tags = session.Query<Tag>().Where(t => t.Value.ParentId == parentId || t.Id == parentId).ToList();
				// Null URL names are replaced with empty strings on the loaded entities before the
				// URL-name comparisons below.
				tags.ForEach(t =>
				{
					if (t.Value.UrlName == null)
					{
						t.Value.UrlName = "";
					}
				});
				if (parentId != null && tags.FirstOrDefault(t => t.Id == parentId) == null)
				{
					context.Errors.Add(new CustomGraphQLExecutionError((int)ErrorCode20002.NotFound_Tag,
						"Tag with the id not found.",
						new Dictionary<string, dynamic>() { { "tagId", parentId } }));
					return null;
				}

				var currentUserKey = queryContext.StorageSession.CurrentUser.Key;
				// Only the siblings are kept here, not the parent. The projection stays deferred
				// and is enumerated once for each IsNameExist call.
				var lstTargetXsed = tags.Where(t => t.Value.ParentId == parentId)
					.Select(t => new
					{
						Name = t.Value.Name,
						IsPersonal = t.Value.IsPersonal,
						CreatedBy = t.CreatedBy,
						UrlName = t.Value.UrlName,
						OrganizationId = t.Value.OrganizationId,
						Order = t.Value.Order
					});

				var tagNameValue = new
					ObjForIsNameExist(tagName, currentUserKey, organizationId, isPersonal);
				var tagUrlNameValue = new
					ObjForIsNameExist(tagUrlName, currentUserKey, organizationId, isPersonal);
				// At the root, a name clashes only within the same scope (see IsNameExist); under
				// a parent, any sibling with the same case-insensitive name clashes.
				if (IsNameExist(parentId, lstTargetXsed
					    .Select(t => new ObjForIsNameExist(t.Name, t.CreatedBy, t.OrganizationId, t.IsPersonal)),
					    tagNameValue))
				{
					context.Errors.Add(new CustomGraphQLExecutionError((int)ErrorCode20002.Duplicated_Tag_Name,
						"Tag with the name '{name}' already exists.",
						new Dictionary<string, dynamic>() { { "name", tagName } }));
				}

				if (IsNameExist(parentId, lstTargetXsed.Select(t => new
					    ObjForIsNameExist(t.UrlName, t.CreatedBy, t.OrganizationId, t.IsPersonal)),
					    tagUrlNameValue))
				{
					context.Errors.Add(new CustomGraphQLExecutionError((int)ErrorCode20002.Duplicated_Tag_Url,
						"Tag with the url '{urlName}' already exists.",
						new Dictionary<string, dynamic>() { { "urlName", tagUrlName } }));
				}

				// Order must be unique only among siblings with the same organization, personal
				// flag and creator, so another user's tag at the same order does not block this
				// one.
				if (tags.Any(t => t.Value.ParentId == parentId && t.Value.OrganizationId == organizationId
				                                               && t.Value.IsPersonal == isPersonal
				                                               && t.CreatedBy == currentUserKey && t.Value.Order == order))
				{
					context.Errors.Add(new CustomGraphQLExecutionError((int)ErrorCode20002.Duplicated_Tag_Order,
						"Tag with the order '{order}' already exists.",
						new Dictionary<string, dynamic>() { { "order", order } }));
				}

				if (context.Errors.Any())
				{
					return null;
				}

				// session.Add returns the created tag, which is then used as the target of the
				// permission changes and as the mutation's result.
				var tag = session.Add(new Tag
				{
					Name = tagName,
					UrlName = tagUrlName,
					Order = order,
					ParentId = parentId,
					Color = color == "null" ? null : color,
					IconCssClass = context.GetArgument<string>("iconCssClass"),
					IsPersonal = isPersonal,
					OrganizationId = organizationId
				});
				// 授权
				var accessEntries = context.GetArgument<IList<AccessEntryDto>>("grant");
				// For a role that already has entries, the requested operations are OR-ed into the
				// existing ones; otherwise all requested operations are combined. Delete is always
				// masked out. Example: existing Read plus requested Write and Delete gives
				// Read|Write.
				if (accessEntries != null && accessEntries.Any())
				{
					var aclEntries = session.GetAclEntries(tag);
					foreach (var accessEntry in accessEntries)
					{
						if (aclEntries.ContainsKey(accessEntry.Role))
						{
							var op = aclEntries[accessEntry.Role];
							foreach (var rApplicationOperate in accessEntry.Ops)
							{
								op |= rApplicationOperate;
							}

							session.ChangePermission(tag, accessEntry.Role, op & ~Operations.Delete);
						}
						else
						{
							session.ChangePermission(tag, accessEntry.Role,
								accessEntry.Ops.Aggregate((o1, o2) => o1 | o2) & ~Operations.Delete);
						}
					}
				}

				// The tag and all its permission changes are committed together.
				session.ApplyChanges();
				return tag;
			}
		);

		Field<DeleteTagReplyType>("deleteTag",
			description:
			"Delete a tag by specified id. If you want to know more about the tag, please see the 'addTag' API description.",
			arguments: new QueryArguments(new QueryArgument<NonNullGraphType<StringGraphType>>
			{
				Name = "id",
				Description = "Tag name to be deleted"
			}),
			resolve: context =>
			{
				// deleteTag removes the tag together with its whole subtree and returns the
				// deleted ids.
				string id = context.GetArgument<string>("id");
				var queryContext = context.GetQueryContext();
				var session = queryContext.StorageSession;
				// An unknown id is not an error; the mutation returns an empty list.
				if (!session.Query<Tag>().Any(t => t.Id == id))
				{
					return new List<string>();
				}

				// Ids, parents and organizations of all tags are loaded once, so the recursive
				// walk in AddChildren runs entirely in memory.
				var allTags = session.Query<Tag>().Select(t => new
				{
					Id = t.Id,
					ParentId = t.Value.ParentId,
					OrganizationId = t.Value.OrganizationId
				}).ToList();
				var tagIds = new List<string>();
				// AddChildren collects ids parent-first; reversing puts descendants before their
				// ancestors. Example: A→B→C is collected as [A, B, C] and deleted as C, B, A.
				AddChildren(id);
				tagIds.Reverse();
				var orgId = allTags.FirstOrDefault(t => t.Id == id)?.OrganizationId;
				IStorageSession curSession;
				// When the tag belongs to an organization the caller administers, the deletes run
				// as Users.LocalAdmin so the caller's own permissions do not stop them; otherwise
				// they run under the caller's session.
				if (!string.IsNullOrEmpty(orgId) && queryContext.User.IsInRole(orgId + "$orgadmin"))
				{
					curSession = session.Impersonate(Users.LocalAdmin);
				}
				else
				{
					curSession = session;
				}

				foreach (var tid in tagIds)
				{
					curSession.Delete<Tag>(tid);
				}

				curSession.ApplyChanges();
				return tagIds;

				// Depth-first walk with no visited set, so it depends on the hierarchy having no
				// cycles, which updateTag and moveTag enforce through IsTagOrAncestor.
				void AddChildren(string tagId)
				{
					if (allTags.Any(t => t.Id == tagId))
					{
						tagIds.Add(tagId);
						//找子
						var children = allTags.Where(t => t.ParentId == tagId).ToList();
						foreach (var child in children)
						{
							AddChildren(child.Id);
						}
					}
				}
			}
		);

		Field<TagType>("updateTag",
			description: "Update a tag by specified id and parameters. If you want to know more about the tag, please see the 'addTag' API description.",
			arguments: new QueryArguments(
				new QueryArgument<NonNullGraphType<StringGraphType>>
				{
					Name = "id", Description = "Tag id."
				},
				new QueryArgument<StringGraphType> { Name = "name", Description = "Tag name." },
				new QueryArgument<StringGraphType>
				{
					Name = "urlName", Description = "The parameter is temporarily meaningless."
				},
				new QueryArgument<IntGraphType> { Name = "order", Description = "Tag order index." },
				new QueryArgument<StringGraphType> { Name = "parentId", Description = "Parent tag id." },
				new QueryArgument<StringGraphType>
				{ Name = "iconCssClass", Description = "Icon css class name." },
				new QueryArgument<StringGraphType> { Name = "color", Description = "Tag color." }
			),
			resolve: context =>
			{
				// updateTag changes only the fields that were supplied; name, URL name and order
				// are first checked against the tag's siblings.
				var id = context.GetArgument<string>("id");
				if (string.IsNullOrWhiteSpace(id))
				{
					context.Errors.Add(new CustomGraphQLExecutionError((int)ErrorCode20002.Parameter_Not_Set,
						"{parameter} is a required parameter.",
						new Dictionary<string, dynamic>() { { "parameter", "id" } }));
					return null;
				}

				var tagName = context.GetArgument<string>("name");
				var tagUrlName = context.GetArgument<string>("urlName");
				// Order is nullable so that an omitted order can be told apart from an order of 0.
				int? Order = context.GetArgument<int?>("order");
				if (tagName != null && tagName.StartsWith('$'))
				{
					context.Errors.Add(new CustomGraphQLExecutionError((int)ErrorCode20002.Tag_Format_Error,
						"TagName cannot start with \"$\"",
						new Dictionary<string, dynamic>() { { "tagName", tagName } }));
					return null;
				}

				if (TagsHelper.IsSystemReservedTagName(tagName))
				{
					context.Errors.Add(new CustomGraphQLExecutionError((int)ErrorCode20002.Tag_Is_Reserved,
						"Can not use system reserved tag name '{name}'.",
						new Dictionary<string, dynamic>() { { "name", tagName } }));
					return null;
				}

				var queryContext = context.GetQueryContext();
				var session = queryContext.StorageSession;
				// This queryable is reused for the lookup, the parent checks, the ancestor walk
				// and the sibling queries below.
				var tags = session.Query<Tag>();
				var tagToUpdate = tags.Where(t => t.Id == id).FirstOrDefault();
				if (tagToUpdate == null)
				{
					context.Errors.Add(new CustomGraphQLExecutionError((int)ErrorCode20002.NotFound_Tag,
						"Tag with the id not found.",
						new Dictionary<string, dynamic>() { { "tagId", id } }));

					return null;
				}

				var parentId = context.GetArgument<string>("parentId");
				// The literal "null" moves the tag to the root, so it skips the parent existence
				// and cycle checks.
				if (parentId != null && parentId != "null")
				{
					if (!tags.Any(t => t.Id == parentId))
					{
						context.Errors.Add(new CustomGraphQLExecutionError((int)ErrorCode20002.NotFound_Tag,
							"Tag with the id not found.",
							new Dictionary<string, dynamic>() { { "tagId", parentId } }));
						return null;
					}

					// Walks up from the new parent. Example: B is a child of A; setting A's parent
					// to B starts at B (not A), moves to B's parent A, finds A and rejects the
					// update.
					if (IsTagOrAncestor(id, parentId, ancestorId => tags.Where(t => t.Id == ancestorId).Select(t => t.Value.ParentId).FirstOrDefault()))
					{
						context.Errors.Add(new CustomGraphQLExecutionError((int)ErrorCode20002.Tag_Both_From_MoveFrom_Same,
							"parentId cannot be the tag itself or one of its descendants.", null));
						return null;
					}
				}

				var update = tagToUpdate.Value;
				var currentUserKey = queryContext.StorageSession.CurrentUser.Key;
				// Runs the setter only when the argument is present, so omitted fields keep their
				// stored values.
				void GetParam(string name, Action<string> act)
				{
					var value = context.GetArgument<string>(name);
					if (value != null)
					{
						act(value);
					}
				}

				// The uniqueness scope is the tag's current ParentId, with the tag itself excluded
				// so it never clashes with its own name.
				if (tagName != null || tagUrlName != null || Order != null)
				{
					var queryable = tags
						.Where(t => t.Id != id && t.Value.ParentId == tagToUpdate.Value.ParentId);
					var lstTargetXsed = queryable
						.Select(t => new
						{
							Name = t.Value.Name,
							IsPersonal = t.Value.IsPersonal,
							CreatedBy = t.CreatedBy,
							UrlName = t.Value.UrlName,
							OrganizationId = t.Value.OrganizationId,
							Order = t.Value.Order
						}).ToList();
					if (tagName != null)
					{
						// The candidate is keyed by the current user plus the tag's own
						// organization and personal flag.
						var tagNameValue =
							new ObjForIsNameExist(tagName, currentUserKey, tagToUpdate.Value.OrganizationId,
								tagToUpdate.Value.IsPersonal);
						var res = IsNameExist(tagToUpdate.Value.ParentId,
							lstTargetXsed.Select(t =>
								new ObjForIsNameExist(t.Name, t.CreatedBy, t.OrganizationId, t.IsPersonal)), tagNameValue);
						if (res)
						{
							context.Errors.Add(
								new CustomGraphQLExecutionError((int)ErrorCode20002.Duplicated_Tag_Name,
									"Tag with the name '{name}' already exists.",
									new Dictionary<string, dynamic>() { { "name", tagName } }));
						}
					}

					if (tagUrlName != null)
					{
						var tagUrlNameValue = new ObjForIsNameExist(tagUrlName, currentUserKey,
							tagToUpdate.Value.OrganizationId, tagToUpdate.Value.IsPersonal);
						var res = IsNameExist(tagToUpdate.Value.ParentId, lstTargetXsed
							.Select(t => new ObjForIsNameExist(t.UrlName, t.CreatedBy, t.OrganizationId,
								t.IsPersonal)), tagUrlNameValue);
						if (res)
						{
							context.Errors.Add(new CustomGraphQLExecutionError((int)ErrorCode20002.Duplicated_Tag_Url,
								"Tag with the url '{urlName}' already exists.",
								new Dictionary<string, dynamic>() { { "urlName", tagUrlName } }));
						}
					}

					// Same rule as in addTag: the order must be unique per organization, personal
					// flag and creator among siblings.
					if (Order != null)
					{
						var result = lstTargetXsed.Any(t =>
							t.OrganizationId == update.OrganizationId && t.IsPersonal == update.IsPersonal &&
							t.CreatedBy == currentUserKey && t.Order == Order.Value);
						if (result)
						{
							context.Errors.Add(new CustomGraphQLExecutionError((int)ErrorCode20002.Duplicated_Tag_Order,
								"Tag with the order '{order}' already exists.",
								new Dictionary<string, dynamic> { { "order", Order.Value } }));
						}
					}
				}

				if (context.Errors.Any())
				{
					return null;
				}

				GetParam("name", value => update.Name = value);
				GetParam("urlName", value => update.UrlName = value);
				// The literal "null" clears the parent (the tag moves to the root) or clears the
				// color.
				GetParam("parentId", value => update.ParentId = value == "null" ? null : value);
				GetParam("color", value => update.Color = value == "null" ? null : value);
				GetParam("iconCssClass", value => update.IconCssClass = value);

				if (Order != null)
				{
					update.Order = Order.Value;
				}

				// Update writes the changed value object back under the same id; the returned
				// envelope is the mutation result.
				var tag = session.Update(id, update);
				session.ApplyChanges();
				return tag;
			});

		Field<MoveTagReplyType>("moveTag",
			description: "Move a tag from a directory to another. If you want to know more about the tag, please see the 'addTag' API description.",
			arguments: new QueryArguments(
				new QueryArgument<NonNullGraphType<StringGraphType>>
				{ Name = "fromTagId", Description = "Source tag id." },
				new QueryArgument<NonNullGraphType<StringGraphType>>
				{ Name = "toTagId", Description = "Destination parent tag id." },
				new QueryArgument<NonNullGraphType<BooleanGraphType>>
				{ Name = "updateParent", Description = "Whether to update the parent tag." }
			),
			resolve: context =>
			{
				// updateParent true makes fromTag the last child of toTag (or a root tag when
				// toTagId is "null"); false makes it a sibling of toTag and gives it toTag's
				// order.
				string fromTagId = context.GetArgument<string>("fromTagId");
				string toTagId = context.GetArgument<string>("toTagId");
				bool updateParent = context.GetArgument<bool>("updateParent");
				if (string.IsNullOrWhiteSpace(fromTagId))
				{
					context.Errors.Add(new CustomGraphQLExecutionError((int)ErrorCode20002.Parameter_Not_Set,
						"{parameter} is a required parameter.", new Dictionary<string, dynamic>()
						{
							{ "parameter", "fromTagId" }
						}));
				}

				if (string.IsNullOrWhiteSpace(toTagId))
				{
					context.Errors.Add(new CustomGraphQLExecutionError((int)ErrorCode20002.Parameter_Not_Set,
						"{parameter} is a required parameter.", new Dictionary<string, dynamic>()
						{
							{ "parameter", "toTagId" }
						}));
				}

				// Blank ids were already reported above, but this comparison still runs before the
				// early return.
				if (fromTagId.Trim() == toTagId.Trim())
				{
					context.Errors.Add(new CustomGraphQLExecutionError((int)ErrorCode20002.Tag_Both_From_MoveFrom_Same,
						"fromTagId cannot same as toTagId.", null));
				}

				if (context.Errors.Any())
				{
					return null;
				}

				var queryContext = context.GetQueryContext();
				var session = queryContext.StorageSession;
				if (toTagId == "null")
				{
					toTagId = null;
				}

				var tagFrom = session.Query<Tag>().FirstOrDefault(t => t.Id == fromTagId);
				var toTag = toTagId != null ? session.Query<Tag>().FirstOrDefault(t => t.Id == toTagId) : null;
				if (tagFrom == null)
				{
					context.Errors.Add(new CustomGraphQLExecutionError((int)ErrorCode20002.NotFound_Tag,
						"Tag with the id not found.",
						new Dictionary<string, dynamic>() { { "tagId", fromTagId } }));
				}

				if (toTag == null && toTagId != null)
				{
					context.Errors.Add(new CustomGraphQLExecutionError((int)ErrorCode20002.NotFound_Tag,
						"Tag with the id not found.", new Dictionary<string, dynamic>()
						{
							{ "tagId", toTagId }
						}));
				}

				// Without a destination parent, only the "move under" mode makes sense, because
				// the sibling mode needs toTag's position.
				if (toTagId == null && !updateParent)
				{
					context.Errors.Add(new CustomGraphQLExecutionError(
						(int)ErrorCode20002.Tag_No_Parent_And_Not_Update_Parent,
						"'toTagId' cannot be null when 'updateParent' is false.", null));
				}

				if (context.Errors.Any())
				{
					return null;
				}

				// The new parent is toTagId in "move under" mode and toTag's parent in sibling
				// mode. In sibling mode toTag cannot be null here, because the check above
				// requires toTagId when updateParent is false.
				if (IsTagOrAncestor(fromTagId, updateParent ? toTagId : toTag.Value.ParentId,
					ancestorId => session.Query<Tag>().Where(t => t.Id == ancestorId).Select(t => t.Value.ParentId).FirstOrDefault()))
				{
					context.Errors.Add(new CustomGraphQLExecutionError((int)ErrorCode20002.Tag_Both_From_MoveFrom_Same,
						"A tag cannot be moved under itself or one of its descendants.", null));
					return null;
				}

				var result = new List<Envelope<Tag>>();
				var tagName = tagFrom.Value.Name;
				var tagUrlName = tagFrom.Value.UrlName;
				var currentUserKey = queryContext.StorageSession.CurrentUser.Key;
				// These keys are shared with the local functions below, which change their Name
				// while searching for a free name.
				var tagNameValue =
					new ObjForIsNameExist(tagName, currentUserKey, tagFrom.Value.OrganizationId,
						tagFrom.Value.IsPersonal);
				var tagUrlNameValue =
					new ObjForIsNameExist(tagUrlName, currentUserKey, tagFrom.Value.OrganizationId,
						tagFrom.Value.IsPersonal);
				if (updateParent)
				{
					var queryable = session.Query<Tag>()
						.Where(t => t.Value.ParentId == toTagId);
					var tenants = queryable
						.Select(t => new
						{
							t.Value.Order, t.Value.Name, t.Value.UrlName, t.Value.IsPersonal, t.Value.OrganizationId,
							t.CreatedBy
						}).ToList();
					// The moved tag goes to the end of the list. Example: child orders 1, 4, 2
					// give 5; with no children it gets 1.
					var order = 1;
					if (tenants.Any())
					{
						// A clashing name gets "(1)" appended until it is free, e.g. "Report" →
						// "Report(1)" → "Report(1)(1)"; the URL name gets "-1" appended in the
						// same way.
						order = tenants.Max(t => t.Order) + 1;
						(tagName, tagUrlName) = GetTagNameAndUrlNameIfIsExist(tenants, tagName, tagUrlName);
					}

					tagFrom.Value.Order = order;
					tagFrom.Value.ParentId = toTagId;
				}
				else
				{
					var toTagParentId = toTag.Value.ParentId;
					var userId = session.CurrentUser.Key;
					var isAdmin = session.CurrentUser.IsSuperUser();
					// Siblings of toTag, excluding the tag being moved.
					var tenants = session.Query<Tag>()
						.Where(t => t.Id != fromTagId && t.Value.ParentId == toTagParentId).ToList();
					// Only siblings at or before toTag's order are shifted, and only those the
					// caller created unless the caller is a superuser. Example: siblings at 1, 2,
					// 3 with toTag at 2 shift the first two to 0 and 1.
					var changedTags = tenants.Where(t =>
						t.Value.Order <= toTag.Value.Order && (isAdmin || t.CreatedBy == userId));
					if (tenants.Any())
					{
						(tagName, tagUrlName) = GetTagNameAndUrlNameIfIsExistInSiblings(tenants, tagName, tagUrlName);
					}

					// changedTags is evaluated lazily here; each shifted sibling is updated and
					// added to the result list.
					foreach (var tag in changedTags)
					{
						tag.Value.Order--;
						var tmp = session.Update(tag);
						result.Add(tmp);
					}

					tagFrom.Value.ParentId = toTag.Value.ParentId;
					tagFrom.Value.Order = toTag.Value.Order;
				}

				// The possibly suffixed name and URL name are written back. The moved tag is the
				// last entry of the result, after any shifted siblings, and everything is
				// committed at once.
				tagFrom.Value.Name = tagName;
				tagFrom.Value.UrlName = tagUrlName;
				var res = session.Update(tagFrom);
				result.Add(res);
				session.ApplyChanges();
				return result;

				(string, string) GetTagNameAndUrlNameIfIsExist(IEnumerable<dynamic> children, string name, string urlName)
				{
					IEnumerable<ObjForIsNameExist> targets = children.Select(t =>
						new ObjForIsNameExist(t.Name, t.CreatedBy, t.OrganizationId, t.IsPersonal));
					while (IsNameExist(toTagId, targets, tagNameValue))
					{
						tagNameValue.Name = name = name + "(1)";
					}

					if (!string.IsNullOrEmpty(urlName))
					{
						targets = children.Select(t =>
							new ObjForIsNameExist(t.UrlName, t.CreatedBy, t.OrganizationId, t.IsPersonal));
						while (IsNameExist(toTagId, targets, tagUrlNameValue))
						{
							tagUrlNameValue.Name = urlName = urlName + "-1";
						}
					}

					return (name, urlName);
				}

				(string, string) GetTagNameAndUrlNameIfIsExistInSiblings(IEnumerable<Envelope<Tag>> children, string name,
					string urlName)
				{
					// Same suffix search as above but over full sibling envelopes. The name check
					// is scoped by toTag's parent and the URL check by toTagId.
					IEnumerable<ObjForIsNameExist> targets = children.Select(t =>
						new ObjForIsNameExist(t.Value.Name, t.CreatedBy, t.Value.OrganizationId, t.Value.IsPersonal));
					while (IsNameExist(toTag.Value.ParentId, targets, tagNameValue))
					{
						tagNameValue.Name = name = name + "(1)";
					}

					if (!string.IsNullOrEmpty(urlName))
					{
						targets = children.Select(t =>
							new ObjForIsNameExist(t.Value.UrlName, t.CreatedBy, t.Value.OrganizationId, t.Value.IsPersonal));
						while (IsNameExist(toTagId, targets, tagUrlNameValue))
						{
							tagUrlNameValue.Name = urlName = urlName + "-1";
						}
					}

					return (name, urlName);
				}
			});

		Field<StringGraphType>("changeCategories",
			description: "Change the categories of a batch of documents.",
			arguments: new QueryArguments
			{
				new QueryArgument<NonNullGraphType<ListGraphType<StringGraphType>>>
				{
					Name = "documentIds", Description = "A list of document id."
				},
				new QueryArgument<NonNullGraphType<StringGraphType>>
				{
					Name = "operationType", Description = "OperationType(AddNew\r\n RemoveExisting\r\n RemoveExistingAndAddNew)."
				},
				new QueryArgument<NonNullGraphType<ListGraphType<StringGraphType>>>
				{ Name = "tagIds", Description = "A list of tag id." }
			},
			resolve: context =>
			{
				// changeCategories validates every document and tag id, then adds or removes links
				// for each document and commits once.
				var documentIds = context.GetArgument<List<string>>("documentIds");
				if (documentIds.Count() == 0)
				{
					context.Errors.Add(new CustomGraphQLExecutionError((int)ErrorCode20002.Parameter_Not_Set,
						"{parameter} is a required parameter.", new Dictionary<string, dynamic>()
						{
							{ "parameter", "DocumentIds" }
						}));
				}

				var queryContext = context.GetQueryContext();
				var session = queryContext.StorageSession;
				// Ids that Fetch does not return are reported together as a comma-joined list.
				var existsIds = session.Fetch<Document>(documentIds).Select(env => env.Id);
				var notExistsIds = documentIds.Where(id => !existsIds.Contains(id)).ToList();
				if (notExistsIds.Any())
				{
					context.Errors.Add(new CustomGraphQLExecutionError((int)ErrorCode20002.Not_Exist_Document_By_Property,
						"Document not found.", new Dictionary<string, dynamic>()
						{
							{
								"documentProperty", string.Join(",", notExistsIds)
							}
						}));
				}

				var operationType = context.GetArgument<string>("operationType");
				if (string.IsNullOrWhiteSpace(operationType))
				{
					context.Errors.Add(new CustomGraphQLExecutionError((int)ErrorCode20002.Parameter_Not_Set,
						"{parameter} is a required parameter.", new Dictionary<string, dynamic>()
						{
							{ "parameter", "operationType" }
						}));
				}

				var tagIds = context.GetArgument<List<string>>("tagIds");
				// RemoveExisting ignores tagIds, so they are only verified for the other
				// operations.
				if (operationType is not "RemoveExisting")
				{
					var existsTagIds = session.Fetch<Tag>(tagIds).Select(t => t.Id).ToList();
					var tagIdsNotInDb = tagIds.Except(existsTagIds).ToList();
					if (tagIdsNotInDb.Any())
					{
						context.Errors.Add(new CustomGraphQLExecutionError((int)ErrorCode20002.NotFound_Tag,
							"Tag with the id not found.", new Dictionary<string, dynamic>()
							{
								{ "tagId", string.Join(",", tagIdsNotInDb) }
							}));
					}
				}

				if (context.Errors.Any())
				{
					return null;
				}

				// An operationType that matches no case passes validation, changes nothing and
				// returns null. The |= form always calls the helper, so both helpers run for
				// RemoveExistingAndAddNew.
				bool changed = false;
				switch (operationType)
				{
					case "AddNew":
					{
						foreach (var documentId in documentIds)
						{
							changed |= AddNewTagsForDocumentWithoutApplyChanges(documentId, session, tagIds);
						}

						break;
					}
					case "RemoveExistingAndAddNew":
					{
						foreach (var documentId in documentIds)
						{
							changed |= RemoveExistingTagsForDocumentWithoutApplyChanges(documentId, session);
							changed |= AddNewTagsForDocumentWithoutApplyChanges(documentId, session, tagIds);
						}

						break;
					}
					case "RemoveExisting":
					{
						foreach (var documentId in documentIds)
						{
							changed |= RemoveExistingTagsForDocumentWithoutApplyChanges(documentId, session);
						}

						break;
					}
				}

				// Every queued add and delete across all documents is committed in one
				// ApplyChanges.
				if (changed)
				{
					session.ApplyChanges();
				}

				return null;
			});
	}

	/// <summary>
	/// Queues a link for each tag the document is not already linked to and reports whether
	/// anything was queued; the caller commits.
	/// </summary>
	private bool AddNewTagsForDocumentWithoutApplyChanges(string documentId, IStorageSession session,
		List<string> tagIds)
	{
		var tagsAlreadyExistForDocument = session.Query<DocumentTag>().Where(dt => dt.Value.DocumentId == documentId)
			.Select(dt => dt.Value.TagId).ToList();
		var changed = false;
		foreach (var tagId in tagIds)
		{
			if (tagsAlreadyExistForDocument.Any(tid => tid == tagId))
			{
				continue;
			}

			session.Add(new DocumentTag { DocumentId = documentId, TagId = tagId });
			changed = true;
		}

		return changed;
	}

	/// <summary>
	/// Queues deletion of the document's links to tags that are neither favorites nor personal, so
	/// those two kinds survive "RemoveExisting". Returns whether any deletion was queued; the
	/// caller commits.
	/// </summary>
	private bool RemoveExistingTagsForDocumentWithoutApplyChanges(string documentId, IStorageSession session)
	{
		var result = (from docTag in session.Query<DocumentTag>()
			join tag in session.Query<Tag>() on docTag.Value.TagId equals tag.Id
			where docTag.Value.DocumentId == documentId && !tag.Value.IsFavorites && !tag.Value.IsPersonal
			select docTag.Id).ToList();

		if (result.Any())
		{
			foreach (var id in result)
			{
				session.Delete<DocumentTag>(id);
			}

			return true;
		}

		return false;
	}

	/// <summary>
	/// Names are compared ordinal and case-insensitive. At the root, a clash needs the same scope:
	/// both personal with the same creator and organization, or both shared where either
	/// organization is null or both are equal. Example: shared "Sales" in org X clashes with new
	/// shared "sales" in the global tenant, but not with a personal "Sales". Under a parent, any
	/// same-name sibling clashes.
	/// </summary>
	private bool IsNameExist(string ParentId, IEnumerable<ObjForIsNameExist> lstTarget,
		ObjForIsNameExist value)
	{
		Func<string, string, bool> eq = StringComparer.OrdinalIgnoreCase.Equals;
		if (string.IsNullOrEmpty(ParentId))
		{
			return lstTarget.Any(t => eq(t.Name, value.Name) &&
			                          ((t.IsPersonal && value.IsPersonal && t.CreatedBy == value.CreatedBy &&
			                            t.OrganizationId == value.OrganizationId) ||
			                           (!t.IsPersonal && !value.IsPersonal &&
			                            (t.OrganizationId == null || value.OrganizationId == null ||
			                             t.OrganizationId == value.OrganizationId))));
		}

		return lstTarget.Any(t => eq(t.Name, value.Name));
	}

	private TenantBizModel[] GetSubOrganizations(QueryContext queryContext, string identityServerUrl,
		string organizationId)
	{
		try
		{
			// The caller's bearer Authorization header is forwarded so the identity server answers
			// for the same user; without one, an empty header value is sent.
			var token = queryContext.HttpContext.Request.Headers["Authorization"].FirstOrDefault(h => h.StartsWith("Bearer "));
			// Blocks on the request result; the endpoint lists the sub-organizations of
			// organizationId under the configured identity server URL.
			var res = _httpClient.SendAsync(new (HttpMethod.Get, identityServerUrl + $"/api/v1/organizations/{organizationId}/organizations")
			{
				Headers = { { "Authorization", token ?? "" } }
			}).Result;
			if (res.IsSuccessStatusCode)
			{
				var json = res.Content.ReadAsStringAsync().Result;
				var result = JsonConvert.DeserializeObject<TenantBizModel[]>(json);
				return result;
			}
		}
		catch
		{
		}

		// Returned for non-success responses and for any exception, including a deserialization
		// failure; addTag treats null as "not a sub-organization".
		return null;
	}

	/// <summary>
	/// Whether <paramref name="tagId"/> is <paramref name="startId"/> or one of its ancestors, found by
	/// following <paramref name="parentOf"/>; a tag placed under such a parent would form a cycle.
	/// </summary>
	private static bool IsTagOrAncestor(string tagId, string startId, Func<string, string> parentOf)
	{
		var visitedIds = new HashSet<string>();
		// visitedIds.Add returns false for an id already seen, so the walk also stops on a cycle
		// already present in the data. Example: tagId A, start C, parents C→B→A → true at A.
		for (var ancestorId = startId; ancestorId != null && visitedIds.Add(ancestorId); ancestorId = parentOf(ancestorId))
		{
			if (ancestorId == tagId)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// One client shared by all instances and requests, used only by GetSubOrganizations.
	/// </summary>
	private static readonly HttpClient _httpClient = new HttpClient();
}
