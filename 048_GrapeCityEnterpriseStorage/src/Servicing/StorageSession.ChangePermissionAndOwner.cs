/*
 * Reads and changes access-control entries for a storage session: collection-level grants per
 * role, row-level grants per entity id and role, and the owner of an entity. Collection writes
 * require a super user and return quietly when the data model provider has collection ACLs off.
 * Row writes instead require row ACLs to be on and the caller to hold ChangePermission and Read on
 * both the collection and the row. Each write looks up the existing entry, overwrites its flag
 * columns or creates a new one, and deletes it when every flag ends at 0. It then saves through
 * TrySaveChanges with a callback that detaches what was written and, for row and owner changes,
 * logs the id to the cache scope.
 */
namespace GrapeCity.Enterprise.Storage.Servicing;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using GrapeCity.Enterprise.Storage.Facade;
using GrapeCity.Enterprise.Storage.Facade.Exceptions;
using GrapeCity.Enterprise.Storage.Models;
using Microsoft.EntityFrameworkCore;

internal partial class StorageSession : IStorageSession
{
	/// <summary>
	/// Returns one entry per stored role for this collection, with each role mapped to the combined
	/// Operations flags of its row. If two stored rows share a role, ToDictionary throws instead of
	/// merging them.
	/// </summary>
	public IReadOnlyDictionary<string, Operations> GetCollectionAclEntries<TEntity>()
	{
		this._EnsureEntityTypeIsValid<TEntity>();
		// When collection ACLs are off, callers get a single "Everyone" entry holding all six
		// operations rather than an empty map, so missing rows do not read as "no access".
		if (!this._dataModelProvider.IsCollectionAclEnabled<TEntity>())
			return new Dictionary<string, Operations> { ["Everyone"] = Operations.Read | Operations.Create | Operations.Update | Operations.Delete | Operations.ChangePermission | Operations.Execute };
		var aclType = this._dataModelProvider.GetPluginCollectionAclType<TEntity>();
		// The plugin's own ACL set is queried through the common CollectionAcl shape, so one
		// filter works whatever concrete ACL type the provider returns.
		var acls = this.GetDbSet(aclType) as IQueryable<CollectionAcl>;
		// Entries are keyed by the entity type's simple Name, without namespace, and the write
		// methods below use the same key.
		var collectionName = typeof(TEntity).Name;
		var filtered = acls.Where(a => a.Collection == collectionName);
		// The query is materialised before the mapping. Each column equal to exactly 1 adds its
		// flag, and any other value leaves it out. For example, a row with Read=1, Execute=1 and
		// the rest 0 maps to Read|Execute.
		return filtered.ToList().ToDictionary(a => a.Role, a =>
						{
							var ops = Operations.None;
							if (a.Read == 1)
								ops |= Operations.Read;
							if (a.Create == 1)
								ops |= Operations.Create;
							if (a.Update == 1)
								ops |= Operations.Update;
							if (a.Delete == 1)
								ops |= Operations.Delete;
							if (a.ChangePermission == 1)
								ops |= Operations.ChangePermission;
							if (a.Execute == 1)
								ops |= Operations.Execute;
							return ops;
						});
	}

	/// <summary>
	/// Same result as GetCollectionAclEntries, but the filtered rows are fetched with ToListAsync.
	/// </summary>
	public async Task<IReadOnlyDictionary<string, Operations>> GetCollectionAclEntriesAsync<TEntity>()
	{
		this._EnsureEntityTypeIsValid<TEntity>();
		if (!this._dataModelProvider.IsCollectionAclEnabled<TEntity>())
			return new Dictionary<string, Operations> { ["Everyone"] = Operations.Read | Operations.Create | Operations.Update | Operations.Delete | Operations.ChangePermission | Operations.Execute };
		var aclType = this._dataModelProvider.GetPluginCollectionAclType<TEntity>();
		var acls = this.GetDbSet(aclType) as IQueryable<CollectionAcl>;
		var collectionName = typeof(TEntity).Name;
		var filtered = acls.Where(a => a.Collection == collectionName);
		var list = await filtered.ToListAsync();
		return list.ToDictionary(a => a.Role, a =>
						{
							var ops = Operations.None;
							if (a.Read == 1)
								ops |= Operations.Read;
							if (a.Create == 1)
								ops |= Operations.Create;
							if (a.Update == 1)
								ops |= Operations.Update;
							if (a.Delete == 1)
								ops |= Operations.Delete;
							if (a.ChangePermission == 1)
								ops |= Operations.ChangePermission;
							if (a.Execute == 1)
								ops |= Operations.Execute;
							return ops;
						});
	}

	/// <summary>
	/// Replaces the whole grant of one role on this collection; it does not merge with the grant
	/// already stored.
	/// </summary>
	public void ChangeCollectionPermission<TEntity>(string role, Operations operations)
	{
		this._EnsureEntityTypeIsValid<TEntity>();
		_EnsureRoleIsNotEmpty(role);
		// The super-user check runs before the enabled check, so a non-super user gets an
		// exception even when collection ACLs are off.
		if (!this.CurrentUser.IsSuperUser())
			throw new SuperUserRequiredException();
		if (!this._dataModelProvider.IsCollectionAclEnabled<TEntity>())
			return;
		var aclType = this._dataModelProvider.GetPluginCollectionAclType<TEntity>();
		var entityTypeName = typeof(TEntity).Name;
		var acls = this.GetDbSet(aclType) as IQueryable<CollectionAcl>;
		var acl = acls.Where(a => a.Collection == entityTypeName && a.Role == role).FirstOrDefault();
		if (acl == null)
		{
			// Each bit of operations is tested with a fixed mask and stored as 1 or 0 in its
			// column. For example, bits 0x02|0x04 give Read=1 and Update=1, with the other four
			// columns 0. Unlike the row path, a new entry is written here even when every flag is
			// 0.
			var newAcl = new CollectionAcl
			{
				Id = Guid.NewGuid().ToString(),
				Collection = entityTypeName,
				Role = role,
				Read = ((int)operations & 0x02) == 0x02 ? (sbyte)1 : (sbyte)0,
				Update = ((int)operations & 0x04) == 0x04 ? (sbyte)1 : (sbyte)0,
				Delete = ((int)operations & 0x08) == 0x08 ? (sbyte)1 : (sbyte)0,
				Create = ((int)operations & 0x01) == 0x01 ? (sbyte)1 : (sbyte)0,
				ChangePermission = ((int)operations & 0x10) == 0x10 ? (sbyte)1 : (sbyte)0,
				Execute = ((int)operations & 0x20) == 0x20 ? (sbyte)1 : (sbyte)0,
			};
			// The stored entity must be of the plugin ACL type, built by passing the CollectionAcl
			// to that type's first non-public instance constructor. If the type has no such
			// constructor, indexing [0] throws.
			var ctor = aclType.GetConstructors(BindingFlags.Instance | BindingFlags.NonPublic)[0];
			var realAcl = ctor.Invoke(new object[] { newAcl });
			this._dbContext.Add(realAcl);
			// The callback given to TrySaveChanges detaches the new entity so the context does not
			// keep tracking it in later calls on this session.
			this.TrySaveChanges(() =>
			{
				_dbContext.Entry(realAcl).State = EntityState.Detached;
			});
		}
		else
		{
			// All six columns are overwritten, so any bit missing from operations revokes that
			// right instead of keeping its old value.
			acl.Read = ((int)operations & 0x02) == 0x02 ? (sbyte)1 : (sbyte)0;
			acl.Update = ((int)operations & 0x04) == 0x04 ? (sbyte)1 : (sbyte)0;
			acl.Delete = ((int)operations & 0x08) == 0x08 ? (sbyte)1 : (sbyte)0;
			acl.Create = ((int)operations & 0x01) == 0x01 ? (sbyte)1 : (sbyte)0;
			acl.ChangePermission = ((int)operations & 0x10) == 0x10 ? (sbyte)1 : (sbyte)0;
			acl.Execute = ((int)operations & 0x20) == 0x20 ? (sbyte)1 : (sbyte)0;
			// A sum of 0 means no right remains, so the row is deleted rather than kept with all
			// flags cleared.
			if (acl.Read + acl.Update + acl.Delete + acl.Create + acl.ChangePermission + acl.Execute == 0)
				_dbContext.Remove(acl);
			this.TrySaveChanges(() =>
			{
				_dbContext.Entry(acl).State = EntityState.Detached;
			});
		}
	}

	/// <summary>
	/// Async mirror of ChangeCollectionPermission, using FirstOrDefaultAsync, AddAsync and
	/// TrySaveChangesAsync in the same order.
	/// </summary>
	public async Task ChangeCollectionPermissionAsync<TEntity>(string role, Operations operations)
	{
		this._EnsureEntityTypeIsValid<TEntity>();
		_EnsureRoleIsNotEmpty(role);
		if (!this.CurrentUser.IsSuperUser())
			throw new SuperUserRequiredException();
		if (!this._dataModelProvider.IsCollectionAclEnabled<TEntity>())
			return;
		var collectionAclType = this._dataModelProvider.GetPluginCollectionAclType<TEntity>();
		var entityTypeName = typeof(TEntity).Name;
		var acls = this.GetDbSet(collectionAclType) as IQueryable<CollectionAcl>;
		var acl = await acls.Where(a => a.Collection == entityTypeName && a.Role == role).FirstOrDefaultAsync();
		if (acl == null)
		{
			var newAcl = new CollectionAcl
			{
				Id = Guid.NewGuid().ToString(),
				Collection = entityTypeName,
				Role = role,
				Read = ((int)operations & 0x02) == 0x02 ? (sbyte)1 : (sbyte)0,
				Update = ((int)operations & 0x04) == 0x04 ? (sbyte)1 : (sbyte)0,
				Delete = ((int)operations & 0x08) == 0x08 ? (sbyte)1 : (sbyte)0,
				Create = ((int)operations & 0x01) == 0x01 ? (sbyte)1 : (sbyte)0,
				ChangePermission = ((int)operations & 0x10) == 0x10 ? (sbyte)1 : (sbyte)0,
				Execute = ((int)operations & 0x20) == 0x20 ? (sbyte)1 : (sbyte)0,
			};
			var ctor = collectionAclType.GetConstructors(BindingFlags.Instance | BindingFlags.NonPublic)[0];
			var realAcl = ctor.Invoke(new object[] { newAcl });
			await this._dbContext.AddAsync(realAcl);
			await this.TrySaveChangesAsync(() =>
			{
				_dbContext.Entry(realAcl).State = EntityState.Detached;
			});
		}
		else
		{
			acl.Read = ((int)operations & 0x02) == 0x02 ? (sbyte)1 : (sbyte)0;
			acl.Update = ((int)operations & 0x04) == 0x04 ? (sbyte)1 : (sbyte)0;
			acl.Delete = ((int)operations & 0x08) == 0x08 ? (sbyte)1 : (sbyte)0;
			acl.Create = ((int)operations & 0x01) == 0x01 ? (sbyte)1 : (sbyte)0;
			acl.ChangePermission = ((int)operations & 0x10) == 0x10 ? (sbyte)1 : (sbyte)0;
			acl.Execute = ((int)operations & 0x20) == 0x20 ? (sbyte)1 : (sbyte)0;
			if (acl.Read + acl.Update + acl.Delete + acl.Create + acl.ChangePermission + acl.Execute == 0)
				_dbContext.Remove(acl);
			await this.TrySaveChangesAsync(() =>
			{
				_dbContext.Entry(acl).State = EntityState.Detached;
			});
		}
	}

	public void ChangePermission<TEntity>(string id, string role, Operations operations)
	{
		this._EnsureEntityTypeIsValid<TEntity>();
		_EnsureEntityIdIsNotEmpty(id);
		_EnsureRoleIsNotEmpty(role);
		// Create is refused because the row entries written below have no Create column.
		if ((operations & Operations.Create) == Operations.Create)
			throw new InvalidCreateOperationException();
		if (!this._dataModelProvider.IsRowAclEnabled<TEntity>())
			throw new RowACLNotEnabledException<TEntity>();
		// Checks rights in order: first the collection grant, then the row grant. The row check is
		// given the entity's creator, which is read without tracking so it does not add the entity
		// to the context.
		this._EnsureCollectionPermission<TEntity>(Operations.ChangePermission | Operations.Read);
		var createdBy = this._GetNoTrackingEntityCreatedBy<TEntity>(id);
		this._EnsureEntityRowAcl<TEntity>(id, createdBy, Operations.ChangePermission | Operations.Read);
		var acl = _dbContext.Set<RowAcl<TEntity>>()
			.Where(r => r.RefId == id && r.Role == role).FirstOrDefault();
		if (acl == null)
		{
			// With no stored entry and None requested, nothing is saved and no cache change is
			// logged.
			if (operations != Operations.None)
			{
				var newAcl = new RowAcl<TEntity>
				{
					Id = Guid.NewGuid().ToString(),
					Role = role,
					RefId = id,
					Read = ((int)operations & 0x02) == 0x02 ? (sbyte)1 : (sbyte)0,
					Update = ((int)operations & 0x04) == 0x04 ? (sbyte)1 : (sbyte)0,
					Delete = ((int)operations & 0x08) == 0x08 ? (sbyte)1 : (sbyte)0,
					ChangePermission = ((int)operations & 0x10) == 0x10 ? (sbyte)1 : (sbyte)0,
					Execute = ((int)operations & 0x20) == 0x20 ? (sbyte)1 : (sbyte)0,
				};
				this._dbContext.Add(newAcl);
				this.TrySaveChanges(() =>
				{
					_dbContext.Entry(newAcl).State = EntityState.Detached;
					// Logs the id to the cache scope so ACL data cached for this entity can be
					// refreshed. The null-conditional call skips this when the session has no
					// cache scope.
					this._cacheScope?.LogAclChanges(id);
				});
			}
		}
		else
		{
			// Overwrites the five row columns; an omitted bit revokes that right.
			acl.Read = ((int)operations & 0x02) == 0x02 ? (sbyte)1 : (sbyte)0;
			acl.Update = ((int)operations & 0x04) == 0x04 ? (sbyte)1 : (sbyte)0;
			acl.Delete = ((int)operations & 0x08) == 0x08 ? (sbyte)1 : (sbyte)0;
			acl.ChangePermission = ((int)operations & 0x10) == 0x10 ? (sbyte)1 : (sbyte)0;
			acl.Execute = ((int)operations & 0x20) == 0x20 ? (sbyte)1 : (sbyte)0;
			// Only five columns are summed here because row entries have no Create flag.
			if (acl.Read + acl.Update + acl.Delete + acl.ChangePermission + acl.Execute == 0)
				_dbContext.Remove(acl);
			this.TrySaveChanges(() =>
			{
				_dbContext.Entry(acl).State = EntityState.Detached;
				this._cacheScope?.LogAclChanges(id);
			});
		}
	}

	/// <summary>
	/// Async mirror of ChangePermission, with the same validation order and save callback.
	/// </summary>
	public async Task ChangePermissionAsync<TEntity>(string id, string role, Operations operations)
	{
		this._EnsureEntityTypeIsValid<TEntity>();
		_EnsureEntityIdIsNotEmpty(id);
		_EnsureRoleIsNotEmpty(role);
		if ((operations & Operations.Create) == Operations.Create)
			throw new InvalidCreateOperationException();
		if (!this._dataModelProvider.IsRowAclEnabled<TEntity>())
			throw new RowACLNotEnabledException<TEntity>();
		await this._EnsureCollectionPermissionAsync<TEntity>(Operations.ChangePermission | Operations.Read);
		var createdBy = await this._GetNoTrackingEntityCreatedByAsync<TEntity>(id);
		await this._EnsureEntityRowAclAsync<TEntity>(id, createdBy, Operations.ChangePermission | Operations.Read);
		var acl = await _dbContext.Set<RowAcl<TEntity>>()
			.Where(r => r.RefId == id && r.Role == role).FirstOrDefaultAsync();
		if (acl == null)
		{
			if (operations != Operations.None)
			{
				var newAcl = new RowAcl<TEntity>
				{
					Id = Guid.NewGuid().ToString(),
					Role = role,
					RefId = id,
					Read = ((int)operations & 0x02) == 0x02 ? (sbyte)1 : (sbyte)0,
					Update = ((int)operations & 0x04) == 0x04 ? (sbyte)1 : (sbyte)0,
					Delete = ((int)operations & 0x08) == 0x08 ? (sbyte)1 : (sbyte)0,
					ChangePermission = ((int)operations & 0x10) == 0x10 ? (sbyte)1 : (sbyte)0,
					Execute = ((int)operations & 0x20) == 0x20 ? (sbyte)1 : (sbyte)0,
				};
				await this._dbContext.AddAsync(newAcl);
				await this.TrySaveChangesAsync(() =>
				{
					_dbContext.Entry(newAcl).State = EntityState.Detached;
					this._cacheScope?.LogAclChanges(id);
				});
			}
		}
		else
		{
			acl.Read = ((int)operations & 0x02) == 0x02 ? (sbyte)1 : (sbyte)0;
			acl.Update = ((int)operations & 0x04) == 0x04 ? (sbyte)1 : (sbyte)0;
			acl.Delete = ((int)operations & 0x08) == 0x08 ? (sbyte)1 : (sbyte)0;
			acl.ChangePermission = ((int)operations & 0x10) == 0x10 ? (sbyte)1 : (sbyte)0;
			acl.Execute = ((int)operations & 0x20) == 0x20 ? (sbyte)1 : (sbyte)0;
			if (acl.Read + acl.Update + acl.Delete + acl.ChangePermission + acl.Execute == 0)
				_dbContext.Remove(acl);
			await this.TrySaveChangesAsync(() =>
			{
				_dbContext.Entry(acl).State = EntityState.Detached;
				this._cacheScope?.LogAclChanges(id);
			});
		}
	}

	/// <summary>
	/// Both envelope overloads forward envelope.Id and apply no other logic.
	/// </summary>
	public void ChangePermission<TEntity>(Envelope<TEntity> envelope, string role, Operations operations) =>
		this.ChangePermission<TEntity>(envelope.Id, role, operations);

	public async Task ChangePermissionAsync<TEntity>(Envelope<TEntity> envelope, string role, Operations operations) =>
		await this.ChangePermissionAsync<TEntity>(envelope.Id, role, operations);

	/// <summary>
	/// Moves ownership by rewriting CreatedBy on the envelope and, for versioned types, on every
	/// stored revision of it.
	/// </summary>
	public void ChangeOwner<TEntity>(string id, string userKey)
	{
		this._EnsureEntityTypeIsValid<TEntity>();
		// The super-user check comes before id and user validation, so callers without rights get
		// that exception first.
		if (!CurrentUser.IsSuperUser())
			throw new SuperUserRequiredException();
		_EnsureEntityIdIsNotEmpty(id);
		_EnsureUserIdIsNotEmpty(userKey);
		// Loads a tracked envelope without ACL checks, so that the change to CreatedBy is picked
		// up by the save.
		var envelope = this._GetTrackedEnvelopeNoAclChecking<TEntity>(id, false);
		envelope.CreatedBy = userKey;
		// Stays empty for unversioned types, so the detach loop in the callback does nothing for
		// them.
		var revisions = new List<Revision<TEntity>>();
		if (this._dataModelProvider.IsVersioned<TEntity>())
		{
			revisions = this._dbContext.Set<Revision<TEntity>>()
				.Where(rev => rev.RefId == id)
				.ToList();
			foreach (var rev in revisions)
				rev.CreatedBy = userKey;
		}
		this.TrySaveChanges(() =>
		{
			foreach (var rev in revisions)
			{
				// Each revision and the envelope has its "Value" reference target detached as well
				// as itself, so none of the loaded graph stays tracked after the save.
				_dbContext.Entry(rev).Reference("Value").TargetEntry.State = EntityState.Detached;
				_dbContext.Entry(rev).State = EntityState.Detached;
			}
			_dbContext.Entry(envelope).Reference("Value").TargetEntry.State = EntityState.Detached;
			_dbContext.Entry(envelope).State = EntityState.Detached;
			// Both entity and ACL changes are logged, because CreatedBy is also passed to the row
			// ACL checks and a new owner can change access.
			this._cacheScope?.LogEntityChanges(envelope.Id);
			this._cacheScope?.LogAclChanges(envelope.Id);
		});
	}
}
