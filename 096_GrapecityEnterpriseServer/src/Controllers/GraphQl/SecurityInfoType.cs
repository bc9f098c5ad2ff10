/*
 * Resolves a document's security descriptor into its owner id and a permission list. The
 * permission list goes through a batching data loader, so every descriptor requested in one query
 * is resolved by a single role lookup. RoleInfo.MapDbRole converts stored roles to GraphQL
 * subjects.
 */
using GraphQL;
using GraphQL.DataLoader;
using GraphQL.Types;
using Grapecity.Enterprise.Server.GraphQL;
using Grapecity.Enterprise.Server.Storage;
using GrapeCity.Enterprise.Storage.Facade;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Grapecity.Enterprise.Server.Controllers.GraphQl
{
	public class RoleInfo
	{
		public string Id;
		public string Name;
		public string Type;

		/// <summary>
		/// When no stored role is found, the returned subject has Id "-1" and uses the ACL's role
		/// name. Type is "User" or "Role" depending on Roles.IsUserRole.
		/// </summary>
		public static RoleInfo MapDbRole(Envelope<Role> role, string alternativeName)
		{
			if (role != null)
				return new RoleInfo
				{
					Id = role.Id.ToString(),
					Name = role.Value.Name,
					Type = Roles.IsUserRole(role.Value.Name) ? "User" : "Role"
				};
			else
				return new RoleInfo
				{
					Id = "-1",
					Name = alternativeName,
					Type = Roles.IsUserRole(alternativeName) ? "User" : "Role"
				};
		}
	}

	public class SecurityInfoType : ObjectGraphType<SecurityDescriptor>
	{
		public SecurityInfoType()
		{
			Field<StringGraphType>("ownerid", "User id of the document owner.", resolve: ctx => ctx.Source.Owner);
			Field<ListGraphType<AclEntryType>>("permissions", "The list of roles with allowed operations.", resolve: context =>
			{
				var qctx = context.GetQueryContext();
				var session = qctx.StorageSession;
				var dataLoaderContext = qctx.Services.GetRequiredService<IDataLoaderContextAccessor>();
				// The loader key is fixed, so all resolutions in a request share one batch; the
				// callback receives every pending descriptor at once.
				var loader = dataLoaderContext.Context.GetOrAddCollectionBatchLoader<SecurityDescriptor, AclEntryInfo>("Batch-fetching document permissions", (securityDescriptors, token) =>
				{
					// Reads all roles once per batch instead of once per ACL entry.
					var cachedRoles = session.Query<Role>().ToArray();
					// A null Acl counts as empty. Entries naming the owner's own user role are
					// dropped, so the owner never shows up as a grantee.
					var roleMap = securityDescriptors
					.SelectMany(s =>
						(s.Acl ?? new System.Collections.Generic.List<AccessControlEntry>())
						.Where(ace => !(Roles.IsUserRole(ace.Role) && Roles.GetUserId(ace.Role) == s.Owner))
						.Select(ace =>
						{
							// Roles are matched by exact name, and the first match wins.
							var role = cachedRoles.FirstOrDefault(ev => ev.Value.Name == ace.Role);
							var roleInfo = RoleInfo.MapDbRole(role, ace.Role);
							return (SecurityDescriptor: s, new AclEntryInfo
							{
								Acl = ace,
								Role = roleInfo,
								customPermsn = s.customPermsn.Where(dp => dp.Role == ace.Role).ToList()
							});
						}))
					.ToLookup(tup => tup.SecurityDescriptor, tup => tup.Item2);
					// The lookup is built synchronously and only wrapped in a completed task.
					return Task.FromResult(roleMap);
				});
				// Returns a pending result that is filled in when the batch runs.
				return loader.LoadAsync(context.Source);
			});
		}
	}
}
