/*
 * Stores, deletes and reads binary attachments that belong to an entity collection, using a plugin
 * attachment type that wraps an AttachmentStore row. Public methods first validate the entity type
 * and ids and check collection permission (plus row ACL when resolving from an entity id), then
 * hand off to the private *_NoChecking readers at the end. Those readers look in the attachment
 * cache before the database. A stored attachment starts with a head row tagged with the owning
 * collection's simple type name, and readers follow later rows linked by PreviousId, streaming
 * them chunk by chunk. Methods come in synchronous and async pairs.
 */
#nullable enable
using GrapeCity.Enterprise.Storage.Extension;
using GrapeCity.Enterprise.Storage.Facade;
using GrapeCity.Enterprise.Storage.Facade.Exceptions;
using GrapeCity.Enterprise.Storage.Models;
using Microsoft.EntityFrameworkCore;
using NewLife.Log;
using System.IO;
using System.Reflection;

namespace GrapeCity.Enterprise.Storage.Servicing
{
    internal partial class StorageSession : IStorageSession, IDisposable, IExtendedStorageSession, IExtendedStorageSession10282021, IExtendedStorageSession11152021, IExtendedStorageSession01042022, IExtendedStorageSession01062022, ILowLevelStorage
    {
        #region IStorageSession - UploadAttachment

        public string UploadAttachment<TEntity>(Stream content)
        {
            // The null-content check runs before the type and permission checks, so a null stream
            // fails the same way for every caller.
            _EnsureAttachmentContentNotNull(content);

            _EnsureEntityTypeIsValid<TEntity>();
            _EnsureCollectionPermission<TEntity>(Operations.Create);

            // The plugin type chosen for TEntity is the entity class actually added to the
            // context; the AttachmentStore built below is only passed into its constructor.
            var pluginAttachmentType = _dataModelProvider.GetPluginAttachmentType<TEntity>();
            // OwnerCollection holds the simple type name, without namespace, and the delete and
            // read paths compare it with typeof(TEntity).Name to reject ids from other
            // collections. PreviousId is not set, so the row stored here is a head row with no
            // chunk before it.
            var newAttachment = new AttachmentStore
            {
                Id = Guid.NewGuid().ToString(),
                OwnerCollection = typeof(TEntity).Name
            };
            // MemoryStream.ToArray copies the whole buffer whatever the current Position is. For
            // example, a 10-byte MemoryStream already read to position 4 still stores all 10
            // bytes, while any other stream is copied only from its current position.
            if (content is MemoryStream mStream)
            {
                newAttachment.Data = mStream.ToArray();
            }
            else
            {
                using var ms = new MemoryStream();
                content.CopyTo(ms);
                newAttachment.Data = ms.ToArray();
            }
            // The plugin type is expected to declare a non-public instance constructor that takes
            // an AttachmentStore, and the first one returned is used. With none, indexing [0]
            // throws before anything is added.
            var attachmentCtor = pluginAttachmentType.GetConstructors(BindingFlags.Instance | BindingFlags.NonPublic)[0];
            var realAttachment = attachmentCtor.Invoke(new object[] { newAttachment });
            _dbContext.Add(realAttachment);

            // The callback given to TrySaveChanges marks the new entity Detached, so the context
            // stops tracking the row and no longer holds its byte array.
            TrySaveChanges(() => _dbContext.Entry(realAttachment).State = EntityState.Detached);

            // This GUID string is the key that the id-based readers and DeleteAttachmentById take.
            return newAttachment.Id;
        }

        /// <summary>
        /// Same sequence as the synchronous upload, but permission is checked and the stream copied
        /// asynchronously.
        /// </summary>
        public async Task<string> UploadAttachmentAsync<TEntity>(Stream content)
        {
            _EnsureAttachmentContentNotNull(content);

            _EnsureEntityTypeIsValid<TEntity>();
            await _EnsureCollectionPermissionAsync<TEntity>(Operations.Create);

            var pluginAttachmentType = _dataModelProvider.GetPluginAttachmentType<TEntity>();
            var newAttachment = new AttachmentStore
            {
                Id = Guid.NewGuid().ToString(),
                OwnerCollection = typeof(TEntity).Name
            };
            if (content is MemoryStream mStream)
            {
                newAttachment.Data = mStream.ToArray();
            }
            else
            {
                using var ms = new MemoryStream();
                // Non-memory streams are copied asynchronously from their current position into a
                // buffer that is disposed when the block ends.
                await content.CopyToAsync(ms);
                newAttachment.Data = ms.ToArray();
            }
            var attachmentCtor = pluginAttachmentType.GetConstructors(BindingFlags.Instance | BindingFlags.NonPublic)[0];
            var realAttachment = attachmentCtor.Invoke(new object[] { newAttachment });
            await _dbContext.AddAsync(realAttachment);

            await TrySaveChangesAsync(() => _dbContext.Entry(realAttachment).State = EntityState.Detached);

            return newAttachment.Id;
        }

        /// <summary>
        /// Turns an object into a stream with the serializer registered for TValue, then stores
        /// that stream through the stream-based upload.
        /// </summary>
        public string UploadAttachment<TEntity, TValue>(TValue attachmentObject)
            where TValue : class
        {
            if (attachmentObject is null)
            {
                throw new NullUploadingAttachmentObjectException<TValue>();
            }

            // The serializer is a function returning a task of Stream. A null result means nothing
            // is registered for TValue, which is reported before any serialization is tried.
            var serialize = _attachmentSerializers.GetSerializer<TValue>();
            if (serialize is null)
            {
                throw new AttachmentSerializerNotRegisteredException<TValue>();
            }

            Stream content;
            try
            {
                // Blocks synchronously on the serializer's task. Any exception it raises, whether
                // thrown at once or from the task, is rethrown as AttachmentSerializationException
                // with the original as inner exception.
                content = serialize(attachmentObject).ConfigureAwait(false).GetAwaiter().GetResult();
            }
            catch (Exception ex)
            {
                throw new AttachmentSerializationException<TValue>(ex);
            }
            // The upload copies the bytes into Data before it returns, so disposing the serialized
            // stream here does not affect the stored attachment.
            using (content)
            {
                return UploadAttachment<TEntity>(content);
            }
        }

        public async Task<string> UploadAttachmentAsync<TEntity, TValue>(TValue attachmentObject)
            where TValue : class
        {
            if (attachmentObject is null)
            {
                throw new NullUploadingAttachmentObjectException<TValue>();
            }

            var serialize = _attachmentSerializers.GetSerializer<TValue>();
            if (serialize is null)
            {
                throw new AttachmentSerializerNotRegisteredException<TValue>();
            }

            Stream content;
            try
            {
                // Awaiting inside the try means failures thrown synchronously and faults of the
                // task are both wrapped.
                content = await serialize(attachmentObject);
            }
            catch (Exception ex)
            {
                throw new AttachmentSerializationException<TValue>(ex);
            }
            using (content)
            {
                // The await sits inside the using block, so the stream is disposed only after the
                // upload has finished reading it.
                return await UploadAttachmentAsync<TEntity>(content);
            }
        }

        #endregion

        #region IStorageSession - DeleteAttachmentById

        /// <summary>
        /// Validation runs in a fixed order: entity type, then a non-empty id, then Delete
        /// permission on the collection.
        /// </summary>
        public void DeleteAttachmentById<TEntity>(string attachmentId)
        {
            _EnsureEntityTypeIsValid<TEntity>();
            _EnsureAttachmentIdIsNotEmpty(attachmentId);
            _EnsureCollectionPermission<TEntity>(Operations.Delete);

            var attachmentType = _dataModelProvider.GetPluginAttachmentType<TEntity>();
            // The no-tracking query over the plugin set, viewed as AttachmentStore, is used both
            // for the ownership lookup and as the root passed to GetChunkedAttachments.
            var queryRoot = (GetDbSet(attachmentType) as IQueryable<AttachmentStore>).AsNoTracking();
            var ownerCollection = queryRoot.Where(a => a.Id == attachmentId)
                                           .Select(a => a.OwnerCollection)
                                           .FirstOrDefault();
            // A null owner means not found, whether no row has this id or the row's
            // OwnerCollection column is null.
            if (ownerCollection is null) { throw new AttachmentNotFoundException<TEntity>(attachmentId); }
            // An id that exists but was uploaded under another collection is rejected before
            // anything is removed.
            if (ownerCollection != typeof(TEntity).Name) { throw new AttachmentNotBelongToCollectionException<TEntity>(attachmentId); }
            var attachmentConstructor = attachmentType.GetConstructors(BindingFlags.Instance | BindingFlags.NonPublic)[0];
            // GetChunkedAttachments yields the ids belonging to this attachment. The first ToList
            // runs that query, and each id then becomes a stub holding only its key, wrapped in
            // the plugin type. Removing such stubs lets the context delete by key without loading
            // any Data.
            var entities = GetChunkedAttachments(queryRoot, new[] { attachmentId })
                .ToList()
                .Select(aid => new AttachmentStore { Id = aid })
                .Select(s => attachmentConstructor.Invoke(new object[] { s }))
                .ToList();
            // RemoveRange is called only when at least one id came back.
            if (entities.Any())
            {
                _dbContext.RemoveRange(entities);
            }

            // The save callback clears both the cached object form and the cached stream form of
            // this attachment, so later reads do not return deleted content from the cache.
            TrySaveChanges(() =>
            {
                _attachmentCacheManager.RemoveAttachmentObject(attachmentId);
                _attachmentCacheManager.RemoveAttachmentStream(attachmentId);
            });
        }

        public async Task DeleteAttachmentByIdAsync<TEntity>(string attachmentId)
        {
            _EnsureEntityTypeIsValid<TEntity>();
            _EnsureAttachmentIdIsNotEmpty(attachmentId);
            await _EnsureCollectionPermissionAsync<TEntity>(Operations.Delete);

            var attachmentType = _dataModelProvider.GetPluginAttachmentType<TEntity>();
            var queryRoot = (GetDbSet(attachmentType) as IQueryable<AttachmentStore>).AsNoTracking();
            var ownerCollection = await queryRoot.Where(a => a.Id == attachmentId)
                                                 .Select(a => a.OwnerCollection)
                                                 .FirstOrDefaultAsync();
            if (ownerCollection is null) { throw new AttachmentNotFoundException<TEntity>(attachmentId); }
            if (ownerCollection != typeof(TEntity).Name) { throw new AttachmentNotBelongToCollectionException<TEntity>(attachmentId); }

            var attachmentConstructor = attachmentType.GetConstructors(BindingFlags.Instance | BindingFlags.NonPublic)[0];
            // The set skips ids that the async enumeration yields more than once. Removing two
            // stub instances with the same key would make the context track two entities for one
            // key, which Entity Framework Core rejects.
            HashSet<string> processed = new HashSet<string>();
            await foreach (var aId in GetChunkedAttachmentsAsync(queryRoot, new[] { attachmentId }))
            {
                if (!processed.Contains(aId))
                {
                    var entity = new AttachmentStore { Id = aId };
                    object realAttachment = attachmentConstructor.Invoke(new object[] { entity });
                    _dbContext.Remove(realAttachment);
                    processed.Add(aId);
                }
            }

            await TrySaveChangesAsync(() =>
            {
                _attachmentCacheManager.RemoveAttachmentObject(attachmentId);
                _attachmentCacheManager.RemoveAttachmentStream(attachmentId);
            });
        }

        #endregion

        #region IStorageSession - GetAttachmentContentById

        /// <summary>
        /// Validates the type, the id and Read permission, then returns the raw content. The result
        /// is null when the stored data is empty.
        /// </summary>
        public Stream? GetAttachmentContentById<TEntity>(string attachmentId)
        {
            _EnsureEntityTypeIsValid<TEntity>();
            _EnsureAttachmentIdIsNotEmpty(attachmentId);
            _EnsureCollectionPermission<TEntity>(Operations.Read);

            return GetAttachmentById_NoChecking<TEntity>(attachmentId);
        }

        public async Task<Stream?> GetAttachmentContentByIdAsync<TEntity>(string attachmentId)
        {
            _EnsureEntityTypeIsValid<TEntity>();
            _EnsureAttachmentIdIsNotEmpty(attachmentId);
            await _EnsureCollectionPermissionAsync<TEntity>(Operations.Read);

            return await GetAttachmentById_NoCheckingAsync<TEntity>(attachmentId);
        }

        /// <summary>
        /// Same checks as the stream version, but returns an object produced by the TValue path of
        /// GetAttachmentObjectById_NoChecking.
        /// </summary>
        public TValue? GetAttachmentContentById<TEntity, TValue>(string attachmentId)
            where TValue : class
        {
            _EnsureEntityTypeIsValid<TEntity>();
            _EnsureAttachmentIdIsNotEmpty(attachmentId);
            _EnsureCollectionPermission<TEntity>(Operations.Read);

            return GetAttachmentObjectById_NoChecking<TEntity, TValue>(attachmentId);
        }

        public async Task<TValue?> GetAttachmentContentByIdAsync<TEntity, TValue>(string attachmentId)
            where TValue : class
        {
            _EnsureEntityTypeIsValid<TEntity>();
            _EnsureAttachmentIdIsNotEmpty(attachmentId);
            _EnsureCollectionPermission<TEntity>(Operations.Read);

            return await GetAttachmentObjectById_NoCheckingAsync<TEntity, TValue>(attachmentId);
        }

        #endregion

        #region IStorageSession - GetAttachmentContent

        /// <summary>
        /// Type, id, revision and permission checks all happen inside GetAttachmentId, so the read
        /// afterwards adds none of its own.
        /// </summary>
        public Stream? GetAttachmentContent<TEntity>(string id, int? revision = null)
        {
            var attachmentId = GetAttachmentId<TEntity>(id, revision);
            return GetAttachmentById_NoChecking<TEntity>(attachmentId);
        }

        public async Task<Stream?> GetAttachmentContentAsync<TEntity>(string id, int? revision = null)
        {
            var attachmentId = await GetAttachmentIdAsync<TEntity>(id, revision);
            return await GetAttachmentById_NoCheckingAsync<TEntity>(attachmentId);
        }

        public TValue? GetAttachmentContent<TEntity, TValue>(string id, int? revision = null)
            where TValue : class
        {
            var attachmentId = GetAttachmentId<TEntity>(id, revision);
            return GetAttachmentObjectById_NoChecking<TEntity, TValue>(attachmentId);
        }

        public async Task<TValue?> GetAttachmentContentAsync<TEntity, TValue>(string id, int? revision = null)
            where TValue : class
        {
            var attachmentId = GetAttachmentId<TEntity>(id, revision);
            return await GetAttachmentObjectById_NoCheckingAsync<TEntity, TValue>(attachmentId);
        }

        #endregion

        #region IStorageSession - GetAttachmentContent by Envelope

        /// <summary>
        /// The envelope's AttachmentId is used as given. Only the envelope itself is checked for
        /// null, and a null or empty AttachmentId yields null from the reader.
        /// </summary>
        public Stream? GetAttachmentContent<TEntity>(Envelope<TEntity> envelope)
        {
            _EnsureArgumentNotNull(envelope, nameof(envelope));

            return GetAttachmentById_NoChecking<TEntity>(envelope.AttachmentId);
        }

        public async Task<Stream?> GetAttachmentContentAsync<TEntity>(Envelope<TEntity> envelope)
        {
            _EnsureArgumentNotNull(envelope, nameof(envelope));

            return await GetAttachmentById_NoCheckingAsync<TEntity>(envelope.AttachmentId);
        }

        public TValue? GetAttachmentContent<TEntity, TValue>(Envelope<TEntity> envelope)
            where TValue : class
        {
            _EnsureArgumentNotNull(envelope, nameof(envelope));

            return GetAttachmentObjectById_NoChecking<TEntity, TValue>(envelope.AttachmentId);
        }

        public async Task<TValue?> GetAttachmentContentAsync<TEntity, TValue>(Envelope<TEntity> envelope)
            where TValue : class
        {
            _EnsureArgumentNotNull(envelope, nameof(envelope));

            return await GetAttachmentObjectById_NoCheckingAsync<TEntity, TValue>(envelope.AttachmentId);
        }

        #endregion

        #region IStorageSession - GetAttachmentContent by Revision

        /// <summary>
        /// Reads the attachment recorded on this revision object directly, without looking the
        /// revision up again.
        /// </summary>
        public Stream? GetAttachmentContent<TEntity>(Revision<TEntity> revision)
        {
            _EnsureArgumentNotNull(revision, nameof(revision));

            return GetAttachmentById_NoChecking<TEntity>(revision.AttachmentId);
        }

        public async Task<Stream?> GetAttachmentContentAsync<TEntity>(Revision<TEntity> revision)
        {
            _EnsureArgumentNotNull(revision, nameof(revision));

            return await GetAttachmentById_NoCheckingAsync<TEntity>(revision.AttachmentId);
        }

        public TValue? GetAttachmentContent<TEntity, TValue>(Revision<TEntity> revision)
            where TValue : class
        {
            _EnsureArgumentNotNull(revision, nameof(revision));

            return GetAttachmentObjectById_NoChecking<TEntity, TValue>(revision.AttachmentId);
        }

        public async Task<TValue?> GetAttachmentContentAsync<TEntity, TValue>(Revision<TEntity> revision)
            where TValue : class
        {
            _EnsureArgumentNotNull(revision, nameof(revision));

            return await GetAttachmentObjectById_NoCheckingAsync<TEntity, TValue>(revision.AttachmentId);
        }

        #endregion

        #region IStorageSession - GetAttachmentId

        /// <summary>
        /// Resolves an entity id, and optionally a revision version, to the attachment id stored
        /// for it, enforcing collection permission and row ACL along the way.
        /// </summary>
        public string GetAttachmentId<TEntity>(string id, int? revision = null)
        {
            _EnsureEntityTypeIsValid<TEntity>();
            _EnsureEntityIdIsNotEmpty(id);
            // The revision value is validated before permission is checked, so a bad revision
            // fails without a permission lookup.
            _EnsureRevisionValueIsValid(revision);
            _EnsureCollectionPermission<TEntity>(Operations.Read);

            // With no revision, the current envelope is loaded without an ACL check and its row
            // ACL is then checked explicitly. The ! asserts that the stored AttachmentId is set.
            if (revision is null)
            {
                var envelope = _GetNoTrackingEnvelopeNoAclChecking<TEntity>(id);
                _EnsureEntityRowAcl(envelope, Operations.Read);
                return envelope.AttachmentId!;
            }
            else
            {
                // For a revision, revisions must be enabled for TEntity. No envelope is loaded on
                // this path, so the creator needed for the row ACL check is fetched separately.
                _EnsureRevisionIsEnabled<TEntity>();
                var createdBy = _GetNoTrackingEntityCreatedBy<TEntity>(id);
                _EnsureEntityRowAcl<TEntity>(id, createdBy, Operations.Read);

                var dbSet = _dbContext.Set<Revision<TEntity>>();
                var query = dbSet.AsNoTracking().Where(r => r.RefId == id && r.Version == revision);
                // Projecting to an anonymous type selects only the AttachmentId column, and ?.
                // turns a missing row into null.
                var attachmentId = query.Select(r => new { r.AttachmentId }).FirstOrDefault()?.AttachmentId;
                // For example, id "42" with revision 3 and no Revision row having RefId "42" and
                // Version 3 throws RevisionNotFoundException carrying "42" and 3.
                if (attachmentId is null) { throw new RevisionNotFoundException<TEntity>(id, revision.Value); }
                return attachmentId;
            }
        }

        /// <summary>
        /// Async counterpart with the same branches and checks.
        /// </summary>
        public async Task<string> GetAttachmentIdAsync<TEntity>(string id, int? revision = null)
        {
            _EnsureEntityTypeIsValid<TEntity>();
            _EnsureEntityIdIsNotEmpty(id);
            _EnsureRevisionValueIsValid(revision);
            await _EnsureCollectionPermissionAsync<TEntity>(Operations.Read);

            if (revision is null)
            {
                var envelope = await _GetNoTrackingEnvelopeNoAclCheckingAsync<TEntity>(id);
                _EnsureEntityRowAcl<TEntity>(envelope, Operations.Read);
                return envelope.AttachmentId!;
            }
            else
            {
                _EnsureRevisionIsEnabled<TEntity>();
                var createdBy = await _GetNoTrackingEntityCreatedByAsync<TEntity>(id);
                _EnsureEntityRowAcl<TEntity>(id, createdBy, Operations.Read);

                var dbSet = _dbContext.Set<Revision<TEntity>>();
                // The anonymous object, not its AttachmentId, is null when no revision row
                // matches. That object is what the check below tests.
                var attachmentId = await dbSet.AsNoTracking().Where(r => r.RefId == id && r.Version == revision)
                                                             .Select(r => new { r.AttachmentId })
                                                             .FirstOrDefaultAsync().ConfigureAwait(false);
                if (attachmentId is null) { throw new RevisionNotFoundException<TEntity>(id, revision.Value); }
                return attachmentId.AttachmentId;
            }
        }

        /// <summary>
        /// Only envelope.Id is passed, with no revision, so the current attachment id is read again
        /// from the database under full checks rather than taken from the envelope.
        /// </summary>
        public string GetAttachmentId<TEntity>(Envelope<TEntity> envelope)
        {
            _EnsureArgumentNotNull(envelope, nameof(envelope));

            return GetAttachmentId<TEntity>(envelope.Id!);
        }

        public async Task<string> GetAttachmentIdAsync<TEntity>(Envelope<TEntity> envelope)
        {
            _EnsureArgumentNotNull(envelope, nameof(envelope));

            return await GetAttachmentIdAsync<TEntity>(envelope.Id!);
        }

        /// <summary>
        /// Resolves through the revision's RefId and Version, so the version must still exist and
        /// pass the revision and ACL checks.
        /// </summary>
        public string GetAttachmentId<TEntity>(Revision<TEntity> revision)
        {
            _EnsureArgumentNotNull(revision, nameof(revision));

            return GetAttachmentId<TEntity>(revision.RefId, revision.Version);
        }

        public async Task<string> GetAttachmentIdAsync<TEntity>(Revision<TEntity> revision)
        {
            _EnsureArgumentNotNull(revision, nameof(revision));

            return await GetAttachmentIdAsync<TEntity>(revision.RefId, revision.Version);
        }

        #endregion

        /// <summary>
        /// Reads attachment content with no permission check: first from the cache, then from the
        /// database, following the chunk chain when there is more than one row.
        /// </summary>
        private Stream? GetAttachmentById_NoChecking<TEntity>(string attachmentId)
        {
            // An empty id gives null instead of throwing, so envelope and revision overloads
            // return null for entities without an attachment.
            if (string.IsNullOrEmpty(attachmentId))
            {
                return null;
            }
            // On a cache hit, Attachment_Valid is still called for this id and TEntity before the
            // cached content is returned through ReadFromStart.
            if (_attachmentCacheManager.TryGetAttachmentStream(attachmentId, out var output) && output is not null)
            {
                Attachment_Valid<TEntity>(attachmentId);
                return output.ReadFromStart();
            }
            var attachmentType = _dataModelProvider.GetPluginAttachmentType<TEntity>();
            // Find looks the row up by primary key. The result is typed as object and cast to
            // AttachmentStore below, so the plugin type must derive from it.
            var firstAttachment = _dbContext.Find(attachmentType, attachmentId);
            if (firstAttachment is null)
            {
                throw new AttachmentNotFoundException<TEntity>(attachmentId);
            }
            // Detaching keeps the context from holding the head row and its data array after this
            // read.
            _dbContext.Entry(firstAttachment).State = EntityState.Detached;
            var firstAttachmentStore = (AttachmentStore)firstAttachment;
            if (firstAttachmentStore.OwnerCollection != typeof(TEntity).Name)
            {
                throw new AttachmentNotBelongToCollectionException<TEntity>(firstAttachmentStore.Id!);
            }
            // Empty or missing data gives null rather than an empty stream, and nothing is cached.
            if (firstAttachmentStore.Data is null || firstAttachmentStore.Data.Length == 0)
            {
                return null;
            }
            // Chunks form a singly linked chain: each later row's PreviousId names the row before
            // it. This query looks for the row that follows the head.
            var secondAttachmentId = (GetDbSet(attachmentType) as IQueryable<AttachmentStore>).Where(a => a.PreviousId == attachmentId).Select(a => a.Id).FirstOrDefault();
            // A lone head row is returned as a MemoryStream over its data, and the cache stores a
            // one-chunk complex built on the same array.
            if (secondAttachmentId is null)
            {
                var attachment = new MemoryStream(firstAttachmentStore.Data);
                attachment.Seek(0, SeekOrigin.Begin);
                _attachmentCacheManager.SetAttachmentStream(attachmentId, new AttachmentChunkComplex(new[] { firstAttachmentStore.Data }));
                return attachment;
            }
            // The stream factory starts from the head's data and carries the next chunk id as
            // context. No cache entry is written on this path here.
            var initData = new ReadChunkResult { StreamOrData = firstAttachmentStore.Data, OutputContext = secondAttachmentId };
            // For example, with head A, B whose PreviousId is A, and C whose PreviousId is B, the
            // stream starts with A's data and context B. The first callback loads B and finds C,
            // and the next loads C and finds null as the following context.
            return _attachmentStreamFactory.CreateReadStream(context =>
            {
                // PreviousContext holds the OutputContext returned by the previous step, which is
                // the id of the chunk to load now.
                var chunkId = context.PreviousContext as string;
                var chunk = _dbContext.Find(attachmentType, chunkId) as AttachmentStore;
                var nextChunkId = (GetDbSet(attachmentType) as IQueryable<AttachmentStore>).Where(a => a.PreviousId == chunkId)
                                                          .Select(a => a.Id)
                                                          .FirstOrDefault();
                // The ! assumes the linked chunk still exists when the stream reaches it.
                return new ReadChunkResult { StreamOrData = chunk!.Data, OutputContext = nextChunkId };
            }, initData, attachmentId);
        }

        /// <summary>
        /// Async counterpart that uses FindAsync, FirstOrDefaultAsync and an async chunk callback,
        /// with the same null and ownership rules.
        /// </summary>
        private async Task<Stream?> GetAttachmentById_NoCheckingAsync<TEntity>(string attachmentId)
        {
            if (string.IsNullOrEmpty(attachmentId))
            {
                return null;
            }
            if (_attachmentCacheManager.TryGetAttachmentStream(attachmentId, out var output) && output is not null)
            {
                await Attachment_ValidAsync<TEntity>(attachmentId);
                return output.ReadFromStart();
            }
            var attachmentType = _dataModelProvider.GetPluginAttachmentType<TEntity>();
            // FindAsync by primary key. A missing head throws AttachmentNotFoundException instead
            // of returning null.
            var firstAttachment = await _dbContext.FindAsync(attachmentType, attachmentId);
            if (firstAttachment is null)
            {
                throw new AttachmentNotFoundException<TEntity>(attachmentId);
            }
            _dbContext.Entry(firstAttachment).State = EntityState.Detached;
            var firstAttachmentStore = (AttachmentStore)firstAttachment;
            if (firstAttachmentStore.OwnerCollection != typeof(TEntity).Name)
            {
                throw new AttachmentNotBelongToCollectionException<TEntity>(firstAttachmentStore.Id!);
            }
            if (firstAttachmentStore.Data is null || firstAttachmentStore.Data.Length == 0)
            {
                return null;
            }
            var secondAttachmentId = await (GetDbSet(attachmentType) as IQueryable<AttachmentStore>).Where(a => a.PreviousId == attachmentId)
                                                                   .Select(a => a.Id)
                                                                   .FirstOrDefaultAsync();
            if (secondAttachmentId is null)
            {
                var attachment = new MemoryStream(firstAttachmentStore.Data);
                attachment.Seek(0, SeekOrigin.Begin);
                _attachmentCacheManager.SetAttachmentStream(attachmentId, new AttachmentChunkComplex(new[] { firstAttachmentStore.Data }));
                return attachment;
            }
            var initData = new ReadChunkResult { StreamOrData = firstAttachmentStore.Data, OutputContext = secondAttachmentId };
            // Each chunk is loaded lazily by the async callback as the caller reads, so only the
            // head is read from the database before the stream is returned.
            return _attachmentStreamFactory.CreateAsyncReadStream(async context =>
            {
                var chunkId = context.PreviousContext as string;
                var chunk = await _dbContext.FindAsync(attachmentType, chunkId) as AttachmentStore;
                var nextChunkId = await (GetDbSet(attachmentType) as IQueryable<AttachmentStore>).Where(a => a.PreviousId == chunkId)
                                                                .Select(a => a.Id)
                                                                .FirstOrDefaultAsync();
                return new ReadChunkResult { StreamOrData = chunk!.Data, OutputContext = nextChunkId };
            }, initData, attachmentId);
        }
    }
}
