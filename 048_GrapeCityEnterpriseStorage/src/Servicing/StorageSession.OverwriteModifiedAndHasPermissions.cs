/*
 * Lets a super user overwrite the ModifiedBy and Modified stamps of stored envelopes and their
 * revisions, and answers permission questions for one record or for every record a filter matches.
 * The overwrite methods load rows without ACL checks and change the stamps. They then pass
 * TrySaveChanges or TrySaveChangesAsync a callback that detaches the touched entries and, when an
 * envelope was changed, logs its Id to the cache scope. For versioned types, the envelope and the
 * revision carrying its current Version get identical stamps. Permission checks test
 * collection-level rights first and look at rows only if those pass.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Immutable;
using System.Dynamic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using GrapeCity.Enterprise.Storage.Extension;
using GrapeCity.Enterprise.Storage.Facade;
using GrapeCity.Enterprise.Storage.Facade.Exceptions;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using NewLife.Caching;

namespace GrapeCity.Enterprise.Storage.Servicing;

internal partial class StorageSession : IStorageSession, IDisposable, IExtendedStorageSession, IExtendedStorageSession10282021, IExtendedStorageSession11152021, IExtendedStorageSession01042022, IExtendedStorageSession01062022, ILowLevelStorage
{
	/// <summary>
	/// Only a super user may call this. Of the passed envelope, only its Id is used, because the
	/// row is reloaded as a tracked entity.
	/// </summary>
	async Task ILowLevelStorage.OverwriteModifiedAsync<TEntity>(Envelope<TEntity> envelope, string modifiedBy,DateTime modified)
	{
		_EnsureEntityTypeIsValid<TEntity>();
		_EnsureUserIdIsNotEmpty(modifiedBy);

		if (!CurrentUser.IsSuperUser())
			throw new SuperUserRequiredException();

		var env = await _GetTrackedEnvelopeNoAclCheckingAsync<TEntity>(envelope.Id, false);
		env.ModifiedBy = modifiedBy;
		env.Modified = modified;
		// For versioned types, the revision whose Version equals the envelope's current Version
		// mirrors the envelope, so its stamps are rewritten as well. If that revision is missing,
		// the tables disagree, and this is reported as an internal error.
		if (_dataModelProvider.IsVersioned<TEntity>())
		{
			var lastRev = await _dbContext.Set<Revision<TEntity>>().FirstOrDefaultAsync(r => r.RefId == env.Id && r.Version == env.Version);
			if (lastRev is null)
				throw new StorageInternalException("Unexpected internal error.");

			lastRev.ModifiedBy = modifiedBy;
			lastRev.Modified = modified;

			await TrySaveChangesAsync(() => {
				// Detaches the Value entities as well as the envelope and revision wrappers, so
				// the context stops tracking all four after this call.
				_dbContext.Entry(env).Reference(nameof(Envelope<TEntity>.Value)).TargetEntry!.State = EntityState.Detached;
				_dbContext.Entry(env).State = EntityState.Detached;
				_dbContext.Entry(lastRev).Reference(nameof(Revision<TEntity>.Value)).TargetEntry!.State = EntityState.Detached;
				_dbContext.Entry(lastRev).State = EntityState.Detached;
				_cacheScope?.LogEntityChanges(env.Id);
			});
		}
		else
		{
			await TrySaveChangesAsync(() =>
			{
				// Unversioned types have no revision row, so only the envelope and its Value are
				// detached here.
				_dbContext.Entry(env).Reference(nameof(Envelope<TEntity>.Value)).TargetEntry!.State = EntityState.Detached;
				_dbContext.Entry(env).State = EntityState.Detached;
				_cacheScope?.LogEntityChanges(env.Id);
			});
		}
	}

	void ILowLevelStorage.OverwriteModified<TEntity>(Revision<TEntity> revision, string modifiedBy, DateTime modified)
	{
		_EnsureEntityTypeIsValid<TEntity>();
		_EnsureUserIdIsNotEmpty(modifiedBy);
		// Unlike the envelope overload, this one requires revisions to be enabled and throws
		// otherwise.
		_EnsureRevisionIsEnabled<TEntity>();

		if (!CurrentUser.IsSuperUser())
			throw new SuperUserRequiredException();

		// Item2 of the tuple is used as the envelope's current version, read without tracking so
		// that it does not collide with the tracked load below.
		var latestVersion = _GetNoTrackingEntityVersionAndCreatedBy<TEntity>(revision.RefId).Item2;

		var rev = _dbContext.Set<Revision<TEntity>>().FirstOrDefault(r => r.RefId == revision.RefId && r.Version == revision.Version);
		if (rev == null)
			throw new RevisionNotFoundException<TEntity>(revision.RefId, revision.Version);

		rev.ModifiedBy = modifiedBy;
		rev.Modified = modified;

		// Example: the envelope is at version 3. Overwriting revision 3 also rewrites the
		// envelope's stamps and logs the change to the cache scope. Overwriting revision 2 changes
		// only that revision row and logs nothing.
		if (latestVersion == revision.Version)
		{
			var env = _GetTrackedEnvelopeNoAclChecking<TEntity>(revision.RefId, false);
			env.ModifiedBy = modifiedBy;
			env.Modified = modified;

			TrySaveChanges(() => {
				_dbContext.Entry(rev).Reference(nameof(Revision<TEntity>.Value)).TargetEntry!.State = EntityState.Detached;
				_dbContext.Entry(rev).State = EntityState.Detached;
				_dbContext.Entry(env).Reference(nameof(Revision<TEntity>.Value)).TargetEntry!.State = EntityState.Detached;
				_dbContext.Entry(env).State = EntityState.Detached;
				_cacheScope?.LogEntityChanges(env.Id);
			});
		}
		else
		{
			TrySaveChanges(()=>
			{
				_dbContext.Entry(rev).Reference(nameof(Revision<TEntity>.Value)).TargetEntry!.State = EntityState.Detached;
				_dbContext.Entry(rev).State = EntityState.Detached;
			});
		}
	}

	/// <summary>
	/// Async counterpart of the synchronous revision overload, with the same checks and order of
	/// steps.
	/// </summary>
	async Task ILowLevelStorage.OverwriteModifiedAsync<TEntity>(Revision<TEntity> revision, string modifiedBy, DateTime modified)
	{
		_EnsureEntityTypeIsValid<TEntity>();
		_EnsureUserIdIsNotEmpty(modifiedBy);
		_EnsureRevisionIsEnabled<TEntity>();

		if (!CurrentUser.IsSuperUser())
			throw new SuperUserRequiredException();

		var latestVersion = (await _GetNoTrackingEntityVersionAndCreatedByAsync<TEntity>(revision.RefId)).Item2;

		var rev = await _dbContext.Set<Revision<TEntity>>().FirstOrDefaultAsync(r => r.RefId == revision.RefId && r.Version == revision.Version);
		if (rev == null)
			throw new RevisionNotFoundException<TEntity>(revision.RefId, revision.Version);

		rev.ModifiedBy = modifiedBy;
		rev.Modified = modified;

		if (latestVersion == revision.Version)
		{
			var env = await _GetTrackedEnvelopeNoAclCheckingAsync<TEntity>(revision.RefId,false);
			env.ModifiedBy = modifiedBy;
			env.Modified = modified;

			await TrySaveChangesAsync(() =>
			{
				_dbContext.Entry(rev).Reference(nameof(Revision<TEntity>.Value)).TargetEntry!.State = EntityState.Detached;
				_dbContext.Entry(rev).State = EntityState.Detached;
				_dbContext.Entry(env).Reference(nameof(Revision<TEntity>.Value)).TargetEntry!.State = EntityState.Detached;
				_dbContext.Entry(env).State = EntityState.Detached;
				_cacheScope?.LogEntityChanges(env.Id);
			});
		}
		else
		{
			await TrySaveChangesAsync(() =>
			{
				_dbContext.Entry(rev).Reference(nameof(Revision<TEntity>.Value)).TargetEntry!.State = EntityState.Detached;
				_dbContext.Entry(rev).State = EntityState.Detached;
			});
		}
	}

	// Session - Permissions
	public bool HasPermissions<TEntity>(string id,Operations operations)
	{
		_EnsureEntityTypeIsValid<TEntity>();
		_EnsureEntityIdIsNotEmpty(id);

		// Create makes no sense for an id that already exists, so any mask containing it throws
		// instead of returning false.
		if (operations.HasFlag(Operations.Create))
			throw new InvalidCreateOperationException();

		// Collection rights are checked first; if they fail, the row is never read.
		if (!HasCollectionPermissions<TEntity>(operations))
			return false;

		var createdBy = _GetNoTrackingEntityCreatedBy<TEntity>(id);
		return _HasRowPermissionWithoutExistenceChecking<TEntity>(id, createdBy, operations);
	}
	
	public async Task<bool> HasPermissionsAsync<TEntity>(string id,  Operations operations)
	{
		_EnsureEntityTypeIsValid<TEntity>();
		_EnsureEntityIdIsNotEmpty(id);

		if (operations.HasFlag(Operations.Create))
			throw new InvalidCreateOperationException();

		if (!await HasCollectionPermissionsAsync<TEntity>(operations))
			return false;

		var createdBy = await _GetNoTrackingEntityCreatedByAsync<TEntity>(id);
		return await _HasRowPermissionWithoutExistenceCheckingAsync<TEntity>(id, createdBy, operations);
	}

	/// <summary>
	/// Uses only the envelope's Id, so the permission check runs against stored data, not the
	/// passed object.
	/// </summary>
	public bool HasPermissions<TEntity>(Envelope<TEntity> envelope, Operations operations)
		=> HasPermissions<TEntity>(envelope.Id, operations);
	
	public async Task<bool> HasPermissionsAsync<TEntity>(Envelope<TEntity> envelope, Operations operations)
		=> await HasPermissionsAsync<TEntity>(envelope.Id, operations);

	// True when the user holds the operations on every existing record the filter matches.
	public bool HasPermissions<TEntity>(Expression<Func<Envelope<TEntity>, bool>> filter, Operations operations)
	{
		_EnsureEntityTypeIsValid<TEntity>();

		if (operations.HasFlag(Operations.Create))
			throw new InvalidCreateOperationException();

		if (!HasCollectionPermissions<TEntity>(operations))
			return false;

		// Each table value is one matching record's effective mask, and every requested bit must
		// be present. Example: Read|Update against a mask of Read gives Read, which is not equal
		// to Read|Update, so the result is false. An empty table, where no record matches, yields
		// true.
		return GetEffectiveOperationsTable<TEntity>(filter).Values.All(ops => (ops & operations) == operations);
	}

	public async Task<bool> HasPermissionsAsync<TEntity>(Expression<Func<Envelope<TEntity>, bool>> filter, Operations operations)
	{
		_EnsureEntityTypeIsValid<TEntity>();

		if (operations.HasFlag(Operations.Create))
			throw new InvalidCreateOperationException();

		if (!await HasCollectionPermissionsAsync<TEntity>(operations))
			return false;

		// Same rule as the synchronous filter overload, including true when nothing matches.
		return (await GetEffectiveOperationsTableAsync<TEntity>(filter)).Values.All(ops => (ops & operations) == operations);
	}
}
