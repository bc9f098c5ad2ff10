/*
 * Implements a per-user storage session over an Entity Framework Core context rented from a pool.
 * The constructor resolves its collaborators from the private service provider, rents a context,
 * links it back to the session, and builds the role list used for permission checks. Every write
 * goes through TrySaveChanges or TrySaveChangesAsync, which open a database transaction on the
 * first save and start a fresh envelope-cache scope. ApplyChanges later commits that transaction,
 * invalidates the cached envelopes and ACLs recorded in the scope, and runs after-commit work. The
 * Add methods validate the type, id, model and Create permission, build an envelope (plus a first
 * revision for versioned types), fire the inserting and inserted triggers around the save, and
 * detach what was saved. Attachment uploads hand the caller a write stream whose callback stores
 * each chunk as a record linked to the one before it.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.ChangeTracking;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Query;
using Microsoft.EntityFrameworkCore.Storage;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using GrapeCity.Enterprise.Storage.Configuration;
using GrapeCity.Enterprise.Storage.Facade;
using GrapeCity.Enterprise.Storage.Facade.Exceptions;
using GrapeCity.Enterprise.Storage.Models;
using System;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text.Json;
using System.Threading.Tasks;
using GrapeCity.Enterprise.Storage.Extension;

namespace GrapeCity.Enterprise.Storage.Servicing
{
  internal partial class StorageSession : IStorageSession, IExtendedStorageSession, IExtendedStorageSession10282021, IExtendedStorageSession11152021, IExtendedStorageSession01042022, IExtendedStorageSession01062022, ILowLevelStorage
  {
    private const string VERSION_PROP_NAME = "Version";
    /// <summary>
    /// Version number given to every newly added envelope and to its first revision.
    /// </summary>
    private const int FIRST_REV_VERSION = 1;
    private const Operations _collection_max_permission = (Operations)63;
    private const Operations _entity_max_permission = (Operations)62;

    private readonly IQueryFilterProvider _filterService;
    private readonly RoleAclCacheRuntimeConfig _roleAclCacheConfig;
    private readonly IDataModelProvider _dataModelProvider;
    private readonly ITriggerProvider _triggerService;
    private readonly IAttachmentCacheManager _attachmentCacheManager;
    private readonly IAttachmentStreamFactory _attachmentStreamFactory;
    private readonly IAttachmentSerializerCollection _attachmentSerializers;
    private readonly StorageDataStoreConfig _dataStoreConfig;
    private readonly IDatabaseOptionsBuilder _databaseOptionsBuilder;
    /// <summary>
    /// Records the entity and ACL ids changed during the current transaction; ApplyChanges reads
    /// them to invalidate entries in _envelopeCache and then resets the scope.
    /// </summary>
    private readonly EnvelopeCacheScope _cacheScope;
    private readonly IEnvelopeCache _envelopeCache;
    private readonly StorageDbContextPool _dbContextPool;
    private readonly VersionUpdatePolicy _versionUpdatePolicy;
    private readonly StorageDeletionPolicyConfig _deletePolicy;
    /// <summary>
    /// Rented from _dbContextPool in the constructor and shared by every operation of this session;
    /// Dispose unlinks and disposes it.
    /// </summary>
    private readonly StorageDbContext _dbContext;
    private readonly ILogger<StorageSession> _logger;
    private readonly string _userRole;
    /// <summary>
    /// The user's own roles plus "Everyone" and the per-user role, without duplicates.
    /// </summary>
    private string[] _fixedRoles;

    /// <summary>
    /// Cached reflection handle for the parameterless generic DbContext.Set&lt;T&gt;(), closed over
    /// a runtime type in GetDbSet.
    /// </summary>
    private static readonly MethodInfo _dbContextSetMethod =
        typeof(DbContext).GetMethod("Set", BindingFlags.Public | BindingFlags.Instance, Type.EmptyTypes);

    private IServiceProvider _services;
    public IServiceProvider Services
    {
      get => _services;
      internal set => _services = value;
    }

    internal IServiceProvider StoragePrivateServices { get; }

    public IUser CurrentUser { get; }
    public IStorageSessionFactory SessionFactory { get; }
    /// <summary>
    /// Null until the first save; set by TryBeginTransaction and cleared again by ApplyChanges and
    /// Dispose.
    /// </summary>
    private IDbContextTransaction _transaction;
    private Operations _useAlternativeReadPermission;
    internal Operations UseAlternativeReadPermission
    {
      get => this._useAlternativeReadPermission;
      set
      {
        this._useAlternativeReadPermission = value;
        // Alternative read permission is checked only for execute sessions and only when it
        // differs from None and plain Read.
        _shouldCheckAltReadPermission = (this is IExecuteSession) && value != Operations.None &&
          value != Operations.Read;
      }
    }
    /// <summary>
    /// Kept in step with UseAlternativeReadPermission by that property's setter.
    /// </summary>
    private bool _shouldCheckAltReadPermission;


    public StorageSession(
        IServiceProvider storageServices
        , IUser user
        , IStorageSessionFactory sessionFactory = null
        )
    {
      this.CurrentUser = user;
      this.StoragePrivateServices = storageServices;

      this._logger = storageServices.GetService<ILogger<StorageSession>>(); // CAN BE NULL!
      // An explicitly passed factory wins; otherwise it is resolved, and GetRequiredService throws
      // if none is registered.
      this.SessionFactory = sessionFactory ?? storageServices.GetRequiredService<IStorageSessionFactory>();
      this._filterService = storageServices.GetRequiredService<IQueryFilterProvider>();
      this._roleAclCacheConfig = storageServices.GetRequiredService<RoleAclCacheRuntimeConfig>();
      this._dataModelProvider = storageServices.GetRequiredService<IDataModelProvider>();
      this._triggerService = storageServices.GetRequiredService<ITriggerProvider>();
      this._attachmentCacheManager = storageServices.GetRequiredService<IAttachmentCacheManager>();
      this._attachmentStreamFactory = storageServices.GetRequiredService<IAttachmentStreamFactory>();
      this._attachmentSerializers = storageServices.GetRequiredService<IAttachmentSerializerCollection>();
      this._dataStoreConfig = storageServices.GetRequiredService<StorageDataStoreConfig>();
      this._databaseOptionsBuilder = storageServices.GetRequiredService<IDatabaseOptionsBuilder>();
      this._versionUpdatePolicy = storageServices.GetRequiredService<VersionUpdatePolicy>();
      this._deletePolicy = storageServices.GetRequiredService<StorageDeletionPolicyConfig>();

      // Each session gets its own EnvelopeCacheScope, handed to the provider's cache so the
      // changes recorded in it can be invalidated when ApplyChanges runs.
      var cacheProvider = this._dataStoreConfig.EnvelopeCacheProvider;
      this._cacheScope = new EnvelopeCacheScope();
      this._envelopeCache = cacheProvider.CreateCache(this._cacheScope);

      this._dbContextPool = storageServices.GetRequiredService<StorageDbContextPool>();
      // The rented context is linked back to this session so code working through the context can
      // reach it; Dispose clears the link.
      this._dbContext = this._dbContextPool.Rent();
      this._dbContext.Session = this; // attach session

      // Example: a user with roles ["Admin", "Everyone"] ends up with ["Admin", "Everyone",
      // userRole], since Distinct drops the second "Everyone".
      this._userRole = Roles.MakeUserRole(this.CurrentUser);
      this._fixedRoles = this.CurrentUser.Roles
        .Concat(new string[] { "Everyone", this._userRole })
        .Distinct().ToArray();
    }

    /// <summary>
    /// Makes sure we have an open transaction before write.
    /// This should be invoked within a try...catch as we don’t know what the underlying DB implementation might be.
    /// </summary>
    private void TryBeginTransaction()
    {
      // Opens at most one transaction; later saves reuse it until ApplyChanges or Dispose sets the
      // field back to null.
      if (this._transaction == null)
      {
        // A transaction hook supplied by the options builder takes precedence over the context's
        // default BeginTransaction.
        if (this._databaseOptionsBuilder.TryBeginTransaction != null)
          this._transaction = this._databaseOptionsBuilder.TryBeginTransaction(this._dbContext.Database);
        else
          this._transaction = this._dbContext.Database.BeginTransaction();
        // Each new transaction begins a new cache scope, so changes tracked for invalidation
        // belong to one transaction.
        this._cacheScope?.NewScope();
      }
    }

    private object GetDbSet(Type t)
    {
      // Returns the DbSet for a type known only at run time, typed as object.
      return _dbContextSetMethod.MakeGenericMethod(t).Invoke(this._dbContext, null);
    }

    // == Core implementation of IStorageSession ==
    public void ApplyChanges()
    {
      try
      {
        // The maintenance check sits inside the try, so refusing here also logs, attempts a
        // rollback and surfaces as DatabaseAccessException.
        if (this.SessionFactory.MaintenanceControl().InMaintenanceMode)
          throw new StorageSessionFactoryException($"StorageSessionFactory is in maintenance mode.");

        // When no save ran in this session the transaction is null and both calls do nothing.
        this._transaction?.Commit();
        this._transaction?.Dispose();
      }
      catch (Exception ex)
      {
        this._logger?.LogError(ex, "ApplyChanges failed.");
        // A failing rollback is logged and swallowed so that the original error is the one wrapped
        // and rethrown.
        try { this._transaction?.Rollback(); } catch (Exception exp) { this._logger?.LogError(exp, "Transaction rollback failed."); }
        throw new DatabaseAccessException(ex);
      }
      finally
      {
        // Runs on success and on failure: the next save opens a new transaction, and cached
        // envelopes and ACLs touched in this scope are invalidated even when the commit failed.
        this._transaction = null;

        if (this._envelopeCache != null && this._cacheScope != null)
        {
          foreach (var id in this._cacheScope.ListChangedEntities())
            this._envelopeCache.InvalidateEnvelope(id);
          foreach (var id in this._cacheScope.ListChangedAcls())
            this._envelopeCache.InvalidateACLs(id);
          this._cacheScope.ResetChanges();
          this._cacheScope.ResetScopeId();
        }
      }

      // Reached only when the commit did not throw, because the catch block always rethrows.
      this._RunAfterApplyChanges();
    }

    public Task ApplyChangesAsync()
    {
      // All work is done synchronously; the returned task is already completed.
      this.ApplyChanges();
      return Task.CompletedTask;
    }

    public void Dispose()
    {
      try
      {
        // Discards writes that were never committed; after a successful ApplyChanges the field is
        // null and nothing happens.
        this._transaction?.Rollback();
      }
      catch
      {
        this._logger?.LogWarning("Failed disposing session context " + this.CurrentUser.Key);
      }
      finally
      {
        this._transaction = null;
      }

      try
      {
        // Failures while unlinking or disposing the context are only logged, so Dispose itself
        // does not throw from here.
        _dbContext.Session = null;
        _dbContext.Dispose();
      }
      catch
      {
        this._logger?.LogWarning("Failed disposing session context " + this.CurrentUser.Key);
      }

    }

    public IStorageSession Impersonate(IUser user)
    {
      // Delegates to the factory's OpenSession for the given user; this session's user, context
      // and transaction are left as they are.
      return this.SessionFactory.OpenSession(user);
    }

    /// <summary>
    /// Invokes dbContext.SaveChanges() with exception handling.
    /// </summary>
    private void TrySaveChanges(Action finalize)
    {
      try
      {
        // The transaction is opened before SaveChanges so the save joins it and stays uncommitted
        // until ApplyChanges.
        this.TryBeginTransaction();
        this._dbContext.SaveChanges();
      }
      catch (Exception ex)
      {
        this._logger?.LogError(ex, "SaveChanges failed.");
        // Every failure is wrapped in DatabaseAccessException; the finally block still runs
        // finalize, so saved or pending entities are detached either way.
        throw new DatabaseAccessException(ex);
      }
      finally
      {
        finalize?.Invoke();
      }
    }

    /// <summary>
    /// Invokes dbContext.SaveChangesAsync() with exception handling.
    /// </summary>
    private async Task TrySaveChangesAsync(Action finalize)
    {
      try
      {
        this.TryBeginTransaction();
        await this._dbContext.SaveChangesAsync();
      }
      catch (Exception ex)
      {
        this._logger?.LogError(ex, "SaveChanges failed.");
        throw new DatabaseAccessException(ex);
      }
      finally
      {
        finalize?.Invoke();
      }
    }

    const int MULTIPLE_FETCH_CACHE_THRESHOLD = 30;

    #region Synchronous Methods
    /// <summary>
    /// Checks run in order: entity type, non-empty model, then Create permission on the collection;
    /// the id is generated later by the helper.
    /// </summary>
    public Envelope<TEntity> Add<TEntity>(TEntity model, string attachmentId = null, string comment = null)
    {
      this._EnsureEntityTypeIsValid<TEntity>();
      this._EnsureModelIsNotEmpty(model);
      // -> Action check
      this._EnsureCollectionPermission<TEntity>(Operations.Create);
      // Create new level-1 envelope
      var attId = string.IsNullOrEmpty(attachmentId) ? null : attachmentId;

      Envelope<TEntity> newEnv;
      if (this._dataModelProvider.IsVersioned<TEntity>())
      {
        newEnv = this._AddWithRevision<TEntity>(null/*assign id*/, model, comment, attId);
      }
      else
      {
        newEnv = this._AddWithoutRevision<TEntity>(null/*assign id*/, model, attId);
      }
      return newEnv;
    }

    public Envelope<TEntity> Add<TEntity>(string id, TEntity model, string attachmentId = null,
          string comment = null)
    {
      this._EnsureEntityTypeIsValid<TEntity>();
      _EnsureEntityIdIsNotEmpty(id);
      this._EnsureModelIsNotEmpty(model);
      // -> Action check
      this._EnsureCollectionPermission<TEntity>(Operations.Create);
      // Check if the envelope has existed

      if (this._dbContext.Set<Envelope<TEntity>>().Any(env => env.Id == id))
        throw new EntityExistsException<TEntity>(id, null);

      // Create new level-1 envelope
      var attId = string.IsNullOrEmpty(attachmentId) ? null : attachmentId;
      Envelope<TEntity> newEnv;

      if (this._dataModelProvider.IsVersioned<TEntity>())
      {
        newEnv = this._AddWithRevision<TEntity>(id, model, comment, attId);
      }
      else
      {
        newEnv = this._AddWithoutRevision<TEntity>(id, model, attId);
      }

      return newEnv;
    }

    /// <summary>
    /// Stores a single envelope with version 1 and no revision row.
    /// </summary>
    private Envelope<TEntity> _AddWithoutRevision<TEntity>(string assignedId, TEntity model, string attachmentId)
    {
      this.Attachment_Valid<TEntity>(attachmentId);
      // Local time from DateTime.Now; Created and Modified get the same value, as do CreatedBy and
      // ModifiedBy.
      var now = System.DateTime.Now;
      Envelope<TEntity> newEnv = new Envelope<TEntity>()
      {
        Id = assignedId ?? Guid.NewGuid().ToString(),
        Created = now,
        CreatedBy = this.CurrentUser.Key,
        Modified = now,
        ModifiedBy = this.CurrentUser.Key,
        Version = StorageSession.FIRST_REV_VERSION,
        Value = model,
        AttachmentId = attachmentId
      };
      // The inserting trigger sees the envelope before it is tracked or saved; the inserted
      // trigger runs only after the save and the detach succeed.
      this._triggerService.OnInsertingEnvelope(this, newEnv);
      this._dbContext.Add(newEnv);
      this.TrySaveChanges(() =>
      {
        // Value is reached through a reference navigation and has its own entry, so it is detached
        // as well as the envelope; the context then no longer tracks either after the save.
        this._dbContext.Entry(newEnv).Reference(nameof(Envelope<TEntity>.Value)).TargetEntry.State = EntityState.Detached;
        this._dbContext.Entry(newEnv).State = EntityState.Detached;
      });
      this._triggerService.OnInsertedEnvelope(this, newEnv);
      return newEnv;
    }

    /// <summary>
    /// Stores the envelope together with a revision of version 1 that copies its timestamps, users
    /// and attachment id and points back to it through RefId.
    /// </summary>
    private Envelope<TEntity> _AddWithRevision<TEntity>(string assignedId, TEntity model, string comment, string attachmentId)
    {
      this.Attachment_Valid<TEntity>(attachmentId);
      var now = System.DateTime.Now;
      Envelope<TEntity> newEnv = new Envelope<TEntity>()
      {
        Id = assignedId ?? Guid.NewGuid().ToString(),
        Created = now,
        CreatedBy = this.CurrentUser.Key,
        Modified = now,
        ModifiedBy = this.CurrentUser.Key,
        Version = StorageSession.FIRST_REV_VERSION,
        Value = model,
        AttachmentId = attachmentId,
        IsSoftDeleted = false
      };
      this._triggerService.OnInsertingEnvelope(this, newEnv);
      Revision<TEntity> newRev = new Revision<TEntity>()
      {
        Id = Guid.NewGuid().ToString(),
        Comment = comment,
        Modified = newEnv.Modified,
        ModifiedBy = newEnv.ModifiedBy,
        Created = newEnv.Created,
        CreatedBy = newEnv.CreatedBy,
        RefId = newEnv.Id,
        Version = StorageSession.FIRST_REV_VERSION,
        AttachmentId = newEnv.AttachmentId
      };
      // The revision needs its own Value instance: the current property values of the envelope's
      // Value entry are cloned into a new object instead of sharing the same entity.
      newRev.Value = (TEntity)this._dbContext
        .Entry(newEnv).Reference(nameof(Envelope<TEntity>.Value)).TargetEntry
        .CurrentValues.Clone().ToObject();
      this._dbContext.Add(newEnv);
      this._dbContext.Add(newRev);
      // All four entries (envelope, its Value, revision, its Value) are detached, whether the save
      // succeeded or failed.
      this.TrySaveChanges(() =>
      {
        this._dbContext.Entry(newEnv).Reference(nameof(Envelope<TEntity>.Value)).TargetEntry
        .State = EntityState.Detached;
        this._dbContext.Entry(newEnv).State = EntityState.Detached;
        this._dbContext.Entry(newRev).Reference(nameof(Envelope<TEntity>.Value)).TargetEntry
        .State = EntityState.Detached;
        this._dbContext.Entry(newRev).State = EntityState.Detached;
      });
      this._triggerService.OnInsertedEnvelope(this, newEnv);
      return newEnv;
    }

    #endregion Synchronous Methods

    #region Asynchronous Methods
    /// <summary>
    /// Asynchronous form of Add with a generated id; the validation order is the same.
    /// </summary>
    public async Task<Envelope<TEntity>> AddAsync<TEntity>(TEntity model, string attachmentId = null, string comment = null)
    {
      this._EnsureEntityTypeIsValid<TEntity>();
      this._EnsureModelIsNotEmpty(model);
      // -> Action check
      await this._EnsureCollectionPermissionAsync<TEntity>(Operations.Create);
      // Create new level-1 envelope
      var attId = string.IsNullOrEmpty(attachmentId) ? null : attachmentId;

      Envelope<TEntity> newEnv;
      if (this._dataModelProvider.IsVersioned<TEntity>())
      {
        newEnv = await this._AddWithRevisionAsync<TEntity>(null/*assign id*/, model, comment, attId);
      }
      else
      {
        newEnv = await this._AddWithoutRevisionAsync<TEntity>(null/*assign id*/, model, attId);
      }
      return newEnv;
    }

    public async Task<Envelope<TEntity>> AddAsync<TEntity>(string id, TEntity model, string attachmentId = null,
          string comment = null)
    {
      this._EnsureEntityTypeIsValid<TEntity>();
      _EnsureEntityIdIsNotEmpty(id);
      this._EnsureModelIsNotEmpty(model);
      // -> Action check
      await this._EnsureCollectionPermissionAsync<TEntity>(Operations.Create);
      // Check if the envelope has existed

      if ((await this._dbContext.Set<Envelope<TEntity>>().AnyAsync(env => env.Id == id)))
        throw new EntityExistsException<TEntity>(id, null);

      // Create new level-1 envelope
      var attId = string.IsNullOrEmpty(attachmentId) ? null : attachmentId;
      Envelope<TEntity> newEnv;

      if (this._dataModelProvider.IsVersioned<TEntity>())
      {
        newEnv = await this._AddWithRevisionAsync<TEntity>(id, model, comment, attId);
      }
      else
      {
        newEnv = await this._AddWithoutRevisionAsync<TEntity>(id, model, attId);
      }

      return newEnv;
    }

    /// <summary>
    /// Asynchronous form of _AddWithoutRevision; the attachment check and the save are awaited.
    /// </summary>
    private async Task<Envelope<TEntity>> _AddWithoutRevisionAsync<TEntity>(string assignedId, TEntity model, string attachmentId)
    {
      await this.Attachment_ValidAsync<TEntity>(attachmentId);
      var now = System.DateTime.Now;
      Envelope<TEntity> newEnv = new Envelope<TEntity>()
      {
        Id = assignedId ?? Guid.NewGuid().ToString(),
        Created = now,
        CreatedBy = this.CurrentUser.Key,
        Modified = now,
        ModifiedBy = this.CurrentUser.Key,
        Version = StorageSession.FIRST_REV_VERSION,
        Value = model,
        AttachmentId = attachmentId
      };
      this._triggerService.OnInsertingEnvelope(this, newEnv);
      await this._dbContext.AddAsync(newEnv);
      await this.TrySaveChangesAsync(() =>
      {
        this._dbContext.Entry(newEnv).Reference(nameof(Envelope<TEntity>.Value)).TargetEntry.State = EntityState.Detached;
        this._dbContext.Entry(newEnv).State = EntityState.Detached;
      });
      this._triggerService.OnInsertedEnvelope(this, newEnv);
      return newEnv;
    }

    /// <summary>
    /// Asynchronous form of _AddWithRevision; the revision again receives a cloned copy of Value.
    /// </summary>
    private async Task<Envelope<TEntity>> _AddWithRevisionAsync<TEntity>(string assignedId, TEntity model, string comment, string attachmentId)
    {
      await this.Attachment_ValidAsync<TEntity>(attachmentId);
      var now = System.DateTime.Now;
      Envelope<TEntity> newEnv = new Envelope<TEntity>()
      {
        Id = assignedId ?? Guid.NewGuid().ToString(),
        Created = now,
        CreatedBy = this.CurrentUser.Key,
        Modified = now,
        ModifiedBy = this.CurrentUser.Key,
        Version = StorageSession.FIRST_REV_VERSION,
        Value = model,
        AttachmentId = attachmentId
      };
      this._triggerService.OnInsertingEnvelope(this, newEnv);
      Revision<TEntity> newRev = new Revision<TEntity>()
      {
        Id = Guid.NewGuid().ToString(),
        Comment = comment,
        Modified = newEnv.Modified,
        ModifiedBy = newEnv.ModifiedBy,
        Created = newEnv.Created,
        CreatedBy = newEnv.CreatedBy,
        RefId = newEnv.Id,
        Version = StorageSession.FIRST_REV_VERSION,
        AttachmentId = newEnv.AttachmentId
      };
      newRev.Value = (TEntity)this._dbContext
          .Entry(newEnv).Reference(nameof(Envelope<TEntity>.Value)).TargetEntry
          .CurrentValues.Clone().ToObject();
      await this._dbContext.AddAsync(newEnv);
      await this._dbContext.AddAsync(newRev);
      await this.TrySaveChangesAsync(() =>
      {
        this._dbContext.Entry(newEnv).Reference(nameof(Envelope<TEntity>.Value)).TargetEntry
        .State = EntityState.Detached;
        this._dbContext.Entry(newEnv).State = EntityState.Detached;
        this._dbContext.Entry(newRev).Reference(nameof(Envelope<TEntity>.Value)).TargetEntry
        .State = EntityState.Detached;
        this._dbContext.Entry(newRev).State = EntityState.Detached;
      });
      this._triggerService.OnInsertedEnvelope(this, newEnv);
      return newEnv;
    }

    #region Attachment
    /// <summary>
    /// Requires Create permission on the collection; a null writer throws InvalidStreamException
    /// before the permission check.
    /// </summary>
    public string UploadAttachment<TEntity>(Action<Stream> writeStream)
    {
      this._EnsureEntityTypeIsValid<TEntity>();
      if (writeStream == null)
        throw new InvalidStreamException();
      this._EnsureCollectionPermission<TEntity>(Operations.Create);
      var attType = this._dataModelProvider.GetPluginAttachmentType<TEntity>();
      // Picks the first non-public instance constructor of the plugin attachment type and later
      // calls it with a single AttachmentStore.
      var attachmentConstructor = attType.GetConstructors(BindingFlags.NonPublic | BindingFlags.Instance)[0];
      // The (id, previous id) pair for the first chunk: a new id and no predecessor; its id is
      // what the method returns.
      ValueTuple<string/*id*/, string/*previous_id*/> firstId = (Guid.NewGuid().ToString(), null);

      using (var stream = this._attachmentStreamFactory.CreateWriteStream(
        context =>
        {
          // Each call stores one chunk under the current id with PreviousId pointing back, then
          // returns a fresh id paired with the id just stored. Example: first chunk A with
          // previous null returns (B, A); if that pair comes back as the next context, the next
          // chunk is stored as B with PreviousId A.
          var data = ((string /*id*/, string /*pre_id*/))context.PreviousDataContext;
          var currentId = data.Item1;
          var previousId = data.Item2;
          var attachmentStore = new AttachmentStore()
          {
            Id = currentId,
            OwnerCollection = typeof(TEntity).Name,
            Data = context.Stream.GetArray(),
            PreviousId = previousId,
          };
          object realAttachment = attachmentConstructor.Invoke(new object[] { attachmentStore });
          this._dbContext.Add(realAttachment);
          // Each chunk is saved on its own, inside the session transaction, and then detached.
          this.TrySaveChanges(() =>
            {
              this._dbContext.Entry(realAttachment).State = EntityState.Detached;
            });
          return (Guid.NewGuid().ToString()/*new id*/, currentId);
        }
        , firstId))
      {
        // The caller writes through the stream; the using block disposes the stream once the
        // writer returns.
        writeStream(stream);
      }

      // Returns the id of the first stored record, the head of the chain.
      return firstId.Item1;
    }
    /// <summary>
    /// Asynchronous form of UploadAttachment: the permission check, each chunk save and the
    /// caller's writer are awaited.
    /// </summary>
    public async Task<string> UploadAttachmentAsync<TEntity>(Func<Stream, Task> writeStream)
    {
      this._EnsureEntityTypeIsValid<TEntity>();
      if (writeStream == null)
        throw new InvalidStreamException();
      await this._EnsureCollectionPermissionAsync<TEntity>(Operations.Create);
      var attType = this._dataModelProvider.GetPluginAttachmentType<TEntity>();
      var attachmentConstructor = attType.GetConstructors(BindingFlags.NonPublic | BindingFlags.Instance)[0];
      ValueTuple<string/*id*/, string/*previous_id*/> firstId = (Guid.NewGuid().ToString(), null);

      // The async callback adds and saves each chunk the same way, linking it to the previous one
      // through PreviousId.
      using (var stream = this._attachmentStreamFactory.CreateAsyncWriteStream(
        async context =>
        {
          var data = ((string /*id*/, string /*pre_id*/))context.PreviousDataContext;
          var currentId = data.Item1;
          var previousId = data.Item2;
          var attachmentStore = new AttachmentStore()
          {
            Id = currentId,
            OwnerCollection = typeof(TEntity).Name,
            Data = context.Stream.GetArray(),
            PreviousId = previousId,
          };
          object realAttachment = attachmentConstructor.Invoke(new object[] { attachmentStore });
          await this._dbContext.AddAsync(realAttachment);
          await this.TrySaveChangesAsync(
            () =>
            {
              this._dbContext.Entry(realAttachment).State = EntityState.Detached;
            }
            );
          return (Guid.NewGuid().ToString()/*new id*/, currentId);
        }
        , firstId))
      {
        await writeStream(stream);
      }

      return firstId.Item1;
    }
    #endregion
    #endregion Asynchronous Methods
  }
}
