using GrapeCity.Enterprise.Storage.Extension;
using GrapeCity.Enterprise.Storage.Facade;
using GrapeCity.Enterprise.Storage.Facade.Exceptions;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace GrapeCity.Enterprise.Storage.Servicing
{
    internal partial class StorageSession : IStorageSession, IDisposable, IExtendedStorageSession, IExtendedStorageSession10282021, IExtendedStorageSession11152021, IExtendedStorageSession01042022, IExtendedStorageSession01062022, ILowLevelStorage
    {
        #region Checking

        /// <summary>
        /// Async form of _HasRowPermissionWithoutExistenceChecking, with the same rules.
        /// </summary>
        private Task<bool> _HasRowPermissionWithoutExistenceCheckingAsync<TEntity>(string id, string createdBy, Operations operations)
        {
            return Task.FromResult(_HasRowPermissionWithoutExistenceChecking<TEntity>(id, createdBy, operations));
        }

        /// <summary>
        /// Maps the creator name to the role string that is matched against role assignments and
        /// ACL subjects.
        /// </summary>
        private string _MakeUserRole(string createdBy) => new TempUser(createdBy).GetUserRole();

        #endregion

        #region Queries

        // 查询未删除的实体
        public IQueryable<Envelope<TEntity>> Query<TEntity>()
        {
            // The collection-level Read permission is checked before any query is built. Row-level
            // ACL is not applied to this queryable.
            _EnsureEntityTypeIsValid<TEntity>();
            _EnsureCollectionPermission<TEntity>(Operations.Read);
            return _QueryEnvelopes<TEntity>(QueryTarget.UnDeleted);
        }

        // 查询实体包括修订
        public IQueryable<Revision<TEntity>> QueryRevision<TEntity>()
        {
            _EnsureEntityTypeIsValid<TEntity>();
            _EnsureRevisionIsEnabled<TEntity>();
            _EnsureCollectionPermission<TEntity>(Operations.Read);

            var revisions = _dbContext.Set<Revision<TEntity>>().AsNoTracking();
            // 加载所有的 Envelope 是为了实施 Query Filter
            var envelopes = _QueryEnvelopes<TEntity>(QueryTarget.UnDeleted);
            // The join drops revisions whose entity is soft-deleted or hidden by a query filter,
            // even though the revisions themselves are still stored.
            return
                from rev in revisions
                join env in envelopes on rev.RefId equals env.Id
                select rev;
        }

        /// <summary>
        /// Wraps the queryable so that callers can enumerate it asynchronously.
        /// </summary>
        public IAsyncQueryable<TSource> AsAsync<TSource>(IQueryable<TSource> queryable)
        {
            return new AsyncQueryable<TSource>(queryable);
        }
        #endregion

        #region Get

        public Envelope<TEntity> Get<TEntity>(string id)
        {
            _EnsureEntityTypeIsValid<TEntity>();
            _EnsureEntityIdIsNotEmpty(id);
            _EnsureCollectionPermission<TEntity>(Operations.Read);
            // Passes true so the cache lookup is asked for a clone, because this envelope is
            // handed back to the caller. Row ACL is checked only after the entity is resolved, so
            // a missing or filtered entity reports not-found before any row-permission failure.
            var e = _GetNoTrackingEnvelopeNoAclChecking<TEntity>(id, true);
            _EnsureEntityRowAcl(e, Operations.Read);
            return e;
        }

        public async Task<Envelope<TEntity>> GetAsync<TEntity>(string id)
        {
            _EnsureEntityTypeIsValid<TEntity>();
            _EnsureEntityIdIsNotEmpty(id);
            await _EnsureCollectionPermissionAsync<TEntity>(Operations.Read);
            var e = await _GetNoTrackingEnvelopeNoAclCheckingAsync<TEntity>(id, true);
            await _EnsureEntityRowAclAsync(e, Operations.Read);
            return e;
        }

        /// <summary>
        /// 获取某个实体的一个修订版本
        /// </summary>
        /// <param name="id">实体的 Id</param>
        /// <param name="revision">希望获取实体修订版本号，如果为 null，表示最高版本号</param>
        /// <typeparam name="TEntity">实体的类型</typeparam>
        public Revision<TEntity> Get<TEntity>(string id, int? revision)
        {
            // The revision value is validated before the type, id and permission checks, so an
            // invalid number fails first.
            _EnsureRevisionValueIsValid(revision);
            _EnsureEntityTypeIsValid<TEntity>();
            _EnsureEntityIdIsNotEmpty(id);
            _EnsureCollectionPermission<TEntity>(Operations.Read);

            Revision<TEntity> r = null;
            // Only an explicit revision number requires revisions to be enabled. The
            // latest-revision path reads the revision whose Version equals the envelope's current
            // Version.
            if (revision != null)
            {
                _EnsureRevisionIsEnabled<TEntity>();
                // The creator is needed for the row ACL check. This lookup also throws not-found
                // for soft-deleted or filtered entities before any revision is read.
                var createdBy = _GetNoTrackingEntityCreatedBy<TEntity>(id);
                _EnsureEntityRowAcl<TEntity>(id, createdBy, Operations.Read);
                // The row ACL is checked before the revision is read, so a caller without
                // permission never reaches the revision query.
                r = _dbContext.Set<Revision<TEntity>>().AsNoTracking().Where(r => r.RefId == id && r.Version == revision).FirstOrDefault();
            }
            else
            {
                (var createdBy, int latestVersion) = _GetNoTrackingEntityVersionAndCreatedBy<TEntity>(id);
                _EnsureEntityRowAcl<TEntity>(id, createdBy, Operations.Read);
                // The revision number comes from the envelope, so a missing revision row means the
                // revision table is behind the envelope.
                r = _dbContext.Set<Revision<TEntity>>().AsNoTracking().Where(r => r.RefId == id && r.Version == latestVersion).FirstOrDefault();
                revision = latestVersion;
            }

            if (r == null)
            {
                throw new RevisionNotFoundException<TEntity>(id, (int)revision);
            }

            return r;
        }

        public async Task<Revision<TEntity>> GetAsync<TEntity>(string id, int? revision)
        {
            _EnsureRevisionValueIsValid(revision);
            _EnsureEntityTypeIsValid<TEntity>();
            _EnsureEntityIdIsNotEmpty(id);
            await _EnsureCollectionPermissionAsync<TEntity>(Operations.Read);

            Revision<TEntity> r = null;
            if (revision != null)
            {
                _EnsureRevisionIsEnabled<TEntity>();
                var createdBy = await _GetNoTrackingEntityCreatedByAsync<TEntity>(id);
                await _EnsureEntityRowAclAsync<TEntity>(id, createdBy, Operations.Read);
                r = await _dbContext.Set<Revision<TEntity>>().AsNoTracking().Where(r => r.RefId == id && r.Version == revision).FirstOrDefaultAsync();
            }
            else
            {
                (var createdBy, var latestVersion) = await _GetNoTrackingEntityVersionAndCreatedByAsync<TEntity>(id);
                await _EnsureEntityRowAclAsync<TEntity>(id, createdBy, Operations.Read);
                r = await _dbContext.Set<Revision<TEntity>>().AsNoTracking().Where(r => r.RefId == id && r.Version == latestVersion).FirstOrDefaultAsync();
                revision = latestVersion;
            }

            if (r == null)
            {
                throw new RevisionNotFoundException<TEntity>(id, (int)revision);
            }
            return r;
        }

        private IQueryable<Envelope<TEntity>> _ApplyFilter<TEntity>(IQueryable<Envelope<TEntity>> query)
        {
            // When no filters are registered for TEntity, the query is returned unchanged. This
            // session is passed in so filters can depend on the current session.
            if (this._filterService.HasFilters<TEntity>())
            {
                query = this._filterService.Filter(query, this);
            }
            return query;
        }

        private (string, int) _GetNoTrackingEntityVersionAndCreatedBy<TEntity>(string id)
        {
            if (_envelopeCache?.SupportCache<TEntity>() ?? false)
            {
                if (!_envelopeCache.TryGetEnvelope<TEntity>(id, out var cacheEnvelop, false))
                {
                    cacheEnvelop = _SkipSoftDeleted(_dbContext.Set<Envelope<TEntity>>().AsNoTracking().Where(e => e.Id == id)).FirstOrDefault();
                    if (cacheEnvelop == null)
                    {
                        throw new EntityNotFoundException<TEntity>(id);
                    }

                    // The envelope is cached before the filter check, so the cache can hold
                    // entities that this session's filters hide. That is why the filter must run
                    // on every hit as well as after a miss.
                    _envelopeCache.SetEnvelope(cacheEnvelop, false);
                }
                // The cached envelope is wrapped in a one-element queryable so the same query
                // filters run in memory. Without this, a cache hit would return entities that the
                // database path filters out.
                if (!_ApplyFilter(new[] { cacheEnvelop }.AsQueryable()).Any())
                {
                    throw new EntityNotFoundException<TEntity>(id);
                }
                return (cacheEnvelop.CreatedBy, cacheEnvelop.Version);
            }
            var entites = _SkipSoftDeleted(_dbContext.Set<Envelope<TEntity>>().AsNoTracking().Where(e => e.Id == id));
            entites = _ApplyFilter(entites);
            // Only Version and CreatedBy are projected, so the full entity body is never loaded
            // just for the ACL check.
            var meta = entites.AsNoTracking().Select(e => new { e.Version, e.CreatedBy }).FirstOrDefault();
            if (meta == null)
            {
                throw new EntityNotFoundException<TEntity>(id);
            }
            return (meta.CreatedBy, meta.Version);
        }

        /// <summary>
        /// This async variant always queries the database and never consults or fills the envelope
        /// cache.
        /// </summary>
        private async Task<(string, int)> _GetNoTrackingEntityVersionAndCreatedByAsync<TEntity>(string id)
        {
            var entites = _SkipSoftDeleted(_dbContext.Set<Envelope<TEntity>>().AsNoTracking().Where(e => e.Id == id));
            entites = _ApplyFilter(entites);
            var meta = await entites.AsNoTracking().Select(e => new { e.Version, e.CreatedBy }).FirstOrDefaultAsync();
            if (meta == null)
            {
                throw new EntityNotFoundException<TEntity>(id);
            }
            return (meta.CreatedBy, meta.Version);
        }

        private Envelope<TEntity> _GetNoTrackingEnvelopeNoAclChecking<TEntity>(string id, bool shouldCloneCachedEntity = false)
        {
            if (_envelopeCache?.SupportCache<TEntity>() ?? false)
            {
                if (!_envelopeCache.TryGetEnvelope<TEntity>(id, out var e, shouldCloneCachedEntity))
                {
                    e = _SkipSoftDeleted(_dbContext.Set<Envelope<TEntity>>().AsNoTracking().Where(e => e.Id == id)).FirstOrDefault();
                    if (e == null)
                    {
                        throw new EntityNotFoundException<TEntity>(id);
                    }
                    // Only envelopes that were found and are not soft-deleted get cached; a
                    // missing id throws before this point.
                    _envelopeCache.SetEnvelope(e, true);
                }

                // Cache hits and misses both go through the filter. A filtered-out entity raises
                // the same not-found error as a missing one, so callers cannot tell the two apart.
                if (!_ApplyFilter(new[] { e }.AsQueryable()).Any())
                {
                    throw new EntityNotFoundException<TEntity>(id);
                }
                return e;
            }
            var entites = _SkipSoftDeleted(_dbContext.Set<Envelope<TEntity>>().AsNoTracking().Where(e => e.Id == id));
            entites = _ApplyFilter(entites);
            Envelope<TEntity> entity = entites.FirstOrDefault();
            if (entity == null)
            {
                throw new EntityNotFoundException<TEntity>(id);
            }
            return entity;
        }

        private async Task<Envelope<TEntity>> _GetNoTrackingEnvelopeNoAclCheckingAsync<TEntity>(string id, bool shouldCloneCachedEntity = false)
        {
            if (_envelopeCache?.SupportCache<TEntity>() ?? false)
            {
                if (!_envelopeCache.TryGetEnvelope<TEntity>(id, out var e, shouldCloneCachedEntity))
                {
                    e = await _SkipSoftDeleted(_dbContext.Set<Envelope<TEntity>>().AsNoTracking().Where(e => e.Id == id)).FirstOrDefaultAsync();
                    if (e == null)
                    {
                        throw new EntityNotFoundException<TEntity>(id);
                    }
                    _envelopeCache.SetEnvelope(e, true);
                }

                if (!_ApplyFilter(new[] { e }.AsQueryable()).Any())
                {
                    throw new EntityNotFoundException<TEntity>(id);
                }
                return e;
            }
            var entites = _SkipSoftDeleted(_dbContext.Set<Envelope<TEntity>>().AsNoTracking().Where(e => e.Id == id));
            entites = _ApplyFilter(entites);
            var entity = await entites.FirstOrDefaultAsync();
            if (entity == null)
            {
                throw new EntityNotFoundException<TEntity>(id);
            }
            return entity;
        }

        private string _GetNoTrackingEntityCreatedBy<TEntity>(string id)
        {
            if (_envelopeCache?.SupportCache<TEntity>() ?? false)
            {
                if (!_envelopeCache.TryGetEnvelope<TEntity>(id, out var cacheEnvelop, false))
                {
                    cacheEnvelop = _SkipSoftDeleted(_dbContext.Set<Envelope<TEntity>>().AsNoTracking().Where(e => e.Id == id)).FirstOrDefault();
                    if (cacheEnvelop == null)
                    {
                        throw new EntityNotFoundException<TEntity>(id);
                    }

                    _envelopeCache.SetEnvelope(cacheEnvelop, false);
                }
                if (!_ApplyFilter(new[] { cacheEnvelop }.AsQueryable()).Any())
                {
                    throw new EntityNotFoundException<TEntity>(id);
                }
                return cacheEnvelop.CreatedBy;
            }
            var entites = _SkipSoftDeleted(_dbContext.Set<Envelope<TEntity>>().AsNoTracking().Where(e => e.Id == id));
            entites = _ApplyFilter(entites);
            var meta = entites.AsNoTracking().Select(e => new { e.CreatedBy }).FirstOrDefault();
            if (meta == null)
            {
                throw new EntityNotFoundException<TEntity>(id);
            }
            return meta.CreatedBy;
        }

        /// <summary>
        /// Like the other async lookups, this one bypasses the envelope cache and applies
        /// soft-delete skipping and filters in the database query.
        /// </summary>
        private async Task<string> _GetNoTrackingEntityCreatedByAsync<TEntity>(string id)
        {
            var entites = _SkipSoftDeleted(_dbContext.Set<Envelope<TEntity>>().AsNoTracking().Where(e => e.Id == id));
            entites = _ApplyFilter(entites);
            var meta = await entites.AsNoTracking().Select(e => new { e.CreatedBy }).FirstOrDefaultAsync();
            if (meta == null)
            {
                throw new EntityNotFoundException<TEntity>(id);
            }
            return meta.CreatedBy;
        }
        #endregion
    }
}
