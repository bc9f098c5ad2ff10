using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace GrapeCity.Enterprise.Storage.Facade
{
    /// <summary>
    /// Provides envelope-based persistence. Use <see cref="IStorageSessionFactory"/>.OpenSession() to get instances.
    /// </summary>
    /// <remarks>
    /// This service is not thread-safe; use separate instances on different threads.
    /// </remarks>
    public interface IStorageSession : IDisposable
    {
        /// <summary>
        /// Gets the user instance associated with this <see cref="IStorageSession"/>.
        /// </summary>
        IUser CurrentUser { get; }

        /// <summary>
        /// Gets an <see cref="IServiceProvider"/> instance containing services provided by the platform running this <see cref="IStorageSession"/>.
        /// </summary>
        IServiceProvider Services { get; }

        /// <summary>
        /// Gets an <see cref="IStorageSessionFactory"/> instance which can open other <see cref="IStorageSession"/> instances.
        /// </summary>
        IStorageSessionFactory SessionFactory { get; }

        /// <summary>
        /// Returns an <see cref="IQueryable"/> that queries for the latest revision of entities.
        /// </summary>
        IQueryable<Envelope<TEntity>> Query<TEntity>();

        /// <summary>
        /// Returns an <see cref="IQueryable"/> that queries for the latest revision of entities. 
        /// Returned <see cref="IQueryable"/> also contains asynchronous methods like ToListAsync, ToDictionaryAsync.
        /// </summary>
        IAsyncQueryable<TSource> AsAsync<TSource>(IQueryable<TSource> queryable);

        /// <summary>
        /// Returns an <see cref="IQueryable"/> for all revisions of entities.
        /// </summary>
        IQueryable<Revision<TEntity>> QueryRevision<TEntity>();

        /// <summary>
        /// Fetches an entity by ID (the latest revision).
        /// </summary>
        Envelope<TEntity> Get<TEntity>(string id);

        /// <summary>
        /// Fetches an entity by ID (the latest revision).
        /// </summary>
        Task<Envelope<TEntity>> GetAsync<TEntity>(string id);

        /// <summary>
        /// Fetches an entity by ID and revision.
        /// </summary>
        Revision<TEntity> Get<TEntity>(string id, int? revision);

        /// <summary>
        /// Fetches an entity by ID and revision.
        /// </summary>
        Task<Revision<TEntity>> GetAsync<TEntity>(string id, int? revision);

        /// <summary>
        /// Creates an entity.
        /// </summary>
        Envelope<TEntity> Add<TEntity>(TEntity model, string attachmentId = null, string comment = null);

        /// <summary>
        /// Creates an entity.
        /// </summary>
        Task<Envelope<TEntity>> AddAsync<TEntity>(TEntity model, string attachmentId = null, string comment = null);

        /// <summary>
        /// Creates an entity.
        /// </summary>
        Envelope<TEntity> Add<TEntity>(string id, TEntity model, string attachmentId = null, string comment = null);

        /// <summary>
        /// Creates an entity.
        /// </summary>
        Task<Envelope<TEntity>> AddAsync<TEntity>(string id, TEntity model, string attachmentId = null, string comment = null);

        /// <summary>
        /// Store document-type attachment content as binary, and returns attachment ID of stored result.
        /// </summary>
        /// <remarks>Note: The caller is responsible for disposing the stream.</remarks>
        string UploadAttachment<TEntity>(Stream content);

        /// <summary>
        /// Store document-type attachment content as binary, and returns attachment ID of stored result.
        /// </summary>
        /// <remarks>Note: The caller is responsible for disposing the stream.</remarks>
        Task<string> UploadAttachmentAsync<TEntity>(Stream content);

        /// <summary>
        /// Store document-type attachment by serializing the object, and returns attachment ID of stored results.
        /// </summary>
        /// <remarks>Requires prior registration with RegisterAttachmentSerializer.</remarks>
        string UploadAttachment<TEntity, TValue>(TValue attachmentObject) where TValue : class;

        /// <summary>
        /// Store document-type attachment by serializing the object, and returns attachment ID of stored results.
        /// </summary>
        /// <remarks>Requires prior registration with RegisterAttachmentSerializer.</remarks>
        Task<string> UploadAttachmentAsync<TEntity, TValue>(TValue attachmentObject) where TValue : class;

        /// <summary>
        /// Store document-type attachment by using the provided callback to write stream content, and returns attachment ID of stored results.
        /// </summary>
        string UploadAttachment<TEntity>(Action<Stream> writeStream);

        /// <summary>
        /// Store document-type attachment by using the provided async callback to write stream content, and returns attachment ID of stored results.
        /// </summary>
        Task<string> UploadAttachmentAsync<TEntity>(Func<Stream, Task> writeStream);

        /// <summary>
        /// Deletes an attachment by ID.
        /// </summary>
        void DeleteAttachmentById<TEntity>(string attachmentId);
        /// <summary>
        /// Asynchronous form of DeleteAttachmentById. The TEntity argument is the same entity type
        /// argument that the upload overloads take, so keep it consistent with the type the
        /// attachment was stored under.
        /// </summary>
        Task DeleteAttachmentByIdAsync<TEntity>(string attachmentId);
        /// <summary>
        /// Reads the stored binary content of an attachment by its ID as returned from
        /// UploadAttachment. The returned Stream is IDisposable, and the caller holds it, so
        /// dispose it after reading.
        /// </summary>
        Stream GetAttachmentContentById<TEntity>(string attachmentId);
        /// <summary>
        /// Asynchronous form of GetAttachmentContentById. The awaited Stream is owned by the caller
        /// in the same way.
        /// </summary>
        Task<Stream> GetAttachmentContentByIdAsync<TEntity>(string attachmentId);
        /// <summary>
        /// Typed read that turns the stored content back into TValue. It relies on a deserializer
        /// registered for TValue through IStorageSessionFactory.RegisterAttachmentSerializer,
        /// mirroring the typed upload overloads. TValue is constrained to reference types, matching
        /// that registration method.
        /// </summary>
        TValue GetAttachmentContentById<TEntity, TValue>(string attachmentId) where TValue : class;
        /// <summary>
        /// Asynchronous typed read by attachment ID. The async registration overload of
        /// RegisterAttachmentSerializer takes a Func&lt;Stream, Task&lt;TValue&gt;&gt; deserializer
        /// for this path.
        /// </summary>
        Task<TValue> GetAttachmentContentByIdAsync<TEntity, TValue>(string attachmentId) where TValue : class;
        /// <summary>
        /// Reads the attachment linked to an entity, addressed by entity ID rather than attachment
        /// ID. Leaving revision out passes null, the same nullable revision parameter that
        /// Get&lt;TEntity&gt;(id, revision) takes.
        /// </summary>
        Stream GetAttachmentContent<TEntity>(string id, int? revision = null);
        /// <summary>
        /// Asynchronous form of the entity-ID read. The revision parameter has the same nullable
        /// default.
        /// </summary>
        Task<Stream> GetAttachmentContentAsync<TEntity>(string id, int? revision = null);
        /// <summary>
        /// Typed read by entity ID and optional revision. It needs the same TValue serializer
        /// registration as the other typed reads.
        /// </summary>
        TValue GetAttachmentContent<TEntity, TValue>(string id, int? revision = null) where TValue : class;
        /// <summary>
        /// Asynchronous typed read by entity ID and optional revision.
        /// </summary>
        Task<TValue> GetAttachmentContentAsync<TEntity, TValue>(string id, int? revision = null) where TValue : class;
        /// <summary>
        /// Reads the attachment of an already fetched envelope. The obsolete GetAttachmentId
        /// messages state that the envelope carries an AttachmentId property, so no separate ID
        /// lookup is needed by the caller.
        /// </summary>
        Stream GetAttachmentContent<TEntity>(Envelope<TEntity> envelope);
        /// <summary>
        /// Asynchronous form of the envelope-based read.
        /// </summary>
        Task<Stream> GetAttachmentContentAsync<TEntity>(Envelope<TEntity> envelope);
        /// <summary>
        /// Typed envelope-based read. It needs a registered serializer for TValue.
        /// </summary>
        TValue GetAttachmentContent<TEntity, TValue>(Envelope<TEntity> envelope) where TValue : class;
        /// <summary>
        /// Asynchronous typed envelope-based read.
        /// </summary>
        Task<TValue> GetAttachmentContentAsync<TEntity, TValue>(Envelope<TEntity> envelope) where TValue : class;
        /// <summary>
        /// Reads the attachment of a specific revision, which per the obsolete messages carries its
        /// own AttachmentId. This lets older revisions return the content they were stored with.
        /// </summary>
        Stream GetAttachmentContent<TEntity>(Revision<TEntity> revision);
        /// <summary>
        /// Asynchronous form of the revision-based read.
        /// </summary>
        Task<Stream> GetAttachmentContentAsync<TEntity>(Revision<TEntity> revision);
        /// <summary>
        /// Typed revision-based read. It needs a registered serializer for TValue.
        /// </summary>
        TValue GetAttachmentContent<TEntity, TValue>(Revision<TEntity> revision) where TValue : class;
        /// <summary>
        /// Asynchronous typed revision-based read.
        /// </summary>
        Task<TValue> GetAttachmentContentAsync<TEntity, TValue>(Revision<TEntity> revision) where TValue : class;

        /// <summary>
        /// Obsolete without the error flag, so callers still compile with a warning. The message
        /// points to reading AttachmentId from a fetched envelope or revision instead.
        /// </summary>
        [Obsolete("Please fetch envelope/revision and access AttachmentId property.")]
        string GetAttachmentId<TEntity>(string id, int? revision = null);
        /// <summary>
        /// Asynchronous counterpart, obsolete for the same reason. Calls compile with a warning.
        /// </summary>
        [Obsolete("Please fetch envelope/revision and access AttachmentId property.")]
        Task<string> GetAttachmentIdAsync<TEntity>(string id, int? revision = null);
        /// <summary>
        /// Obsolete. The envelope already exposes AttachmentId directly.
        /// </summary>
        [Obsolete("Please access envelope's AttachmentId property.")]
        string GetAttachmentId<TEntity>(Envelope<TEntity> envelope);
        /// <summary>
        /// Asynchronous counterpart, obsolete. Read the envelope's AttachmentId instead.
        /// </summary>
        [Obsolete("Please access envelope's AttachmentId property.")]
        Task<string> GetAttachmentIdAsync<TEntity>(Envelope<TEntity> envelope);
        /// <summary>
        /// Obsolete. The revision already exposes AttachmentId directly.
        /// </summary>
        [Obsolete("Please access revision's AttachmentId property.")]
        string GetAttachmentId<TEntity>(Revision<TEntity> revision);
        /// <summary>
        /// Asynchronous counterpart, obsolete. Read the revision's AttachmentId instead.
        /// </summary>
        [Obsolete("Please access revision's AttachmentId property.")]
        Task<string> GetAttachmentIdAsync<TEntity>(Revision<TEntity> revision);

        /// <summary>
        /// Updates an entity.
        /// </summary>
        Envelope<TEntity> Update<TEntity>(string id, TEntity model, string attachmentId = null, string updateComment = null, bool increaseRevisionNo = true);

        /// <summary>
        /// Updates an entity.
        /// </summary>
        Task<Envelope<TEntity>> UpdateAsync<TEntity>(string id, TEntity model, string attachmentId = null, string updateComment = null, bool increaseRevisionNo = true);

        /// <summary>
        /// Updates an entity.
        /// </summary>
        Envelope<TEntity> Update<TEntity>(Envelope<TEntity> envelope, string attachmentId = null, string updateComment = null, bool increaseRevisionNo = true);

        /// <summary>
        /// Updates an entity.
        /// </summary>
        Task<Envelope<TEntity>> UpdateAsync<TEntity>(Envelope<TEntity> envelope, string attachmentId = null, string updateComment = null, bool increaseRevisionNo = true);

        /// <summary>
        /// Deletes an entity.
        /// </summary>
        Envelope<TEntity> Delete<TEntity>(string id);

        /// <summary>
        /// Deletes an entity.
        /// </summary>
        Task<Envelope<TEntity>> DeleteAsync<TEntity>(string id);

        /// <summary>
        /// Deletes an entity.
        /// </summary>
        Envelope<TEntity> Delete<TEntity>(Envelope<TEntity> envelope);

        /// <summary>
        /// Deletes an entity.
        /// </summary>
        Task<Envelope<TEntity>> DeleteAsync<TEntity>(Envelope<TEntity> envelope);

        /// <summary>
        /// Fetches all versions of an entity.
        /// </summary>
        IList<Revision<TEntity>> GetRevisions<TEntity>(string id);

        /// <summary>
        /// Fetches all versions of an entity.
        /// </summary>
        Task<IList<Revision<TEntity>>> GetRevisionsAsync<TEntity>(string id);

        /// <summary>
        /// Fetches all versions of an entity.
        /// </summary>
        IList<Revision<TEntity>> GetRevisions<TEntity>(Envelope<TEntity> envelope);

        /// <summary>
        /// Fetches all versions of an entity.
        /// </summary>
        Task<IList<Revision<TEntity>>> GetRevisionsAsync<TEntity>(Envelope<TEntity> envelope);

        /// <summary>
        /// Fetches an ILookup (a readonly instance of IDictionary values) keyed by ID, and containing all revisions of matched entities.
        /// </summary>
        ILookup<string, Revision<TEntity>> GetRevisionsTable<TEntity>(Expression<Func<Envelope<TEntity>, bool>> filter);

        /// <summary>
        /// Fetches an ILookup (a readonly instance of IDictionary values) keyed by ID, and containing all revisions of matched entities.
        /// </summary>
        Task<ILookup<string, Revision<TEntity>>> GetRevisionsTableAsync<TEntity>(Expression<Func<Envelope<TEntity>, bool>> filter);

        /// <summary>
        /// Checks if the current user has permissions to perform given operations on specified entity. This method is only available for runtimes that implement ACL.
        /// </summary>
        /// <returns>True if current user has these operations; otherwise, false.</returns>
        bool HasPermissions<TEntity>(string id, Operations operations);

        /// <summary>
        /// Checks if the current user has permissions to perform given operations on specified entity. This method is only available for runtimes that implement ACL.
        /// </summary>
        /// <returns>True if current user has these operations; otherwise, false.</returns>
        Task<bool> HasPermissionsAsync<TEntity>(string id, Operations operations);

        /// <summary>
        /// Checks if the current user has permissions to perform given operations on specified entity. This method is only available for runtimes that implement ACL.
        /// </summary>
        /// <returns>True if current user has these operations; otherwise, false.</returns>
        bool HasPermissions<TEntity>(Envelope<TEntity> envelope, Operations operations);

        /// <summary>
        /// Checks if the current user has permissions to perform given operations on specified entity. This method is only available for runtimes that implement ACL.
        /// </summary>
        /// <returns>True if current user has these operations; otherwise, false.</returns>
        Task<bool> HasPermissionsAsync<TEntity>(Envelope<TEntity> envelope, Operations operations);

        /// <summary>
        /// Checks if the current user has permissions to perform given operations on specified entity. This method is only available for runtimes that implement ACL.
        /// </summary>
        /// <returns>True if current user has these operations on every existing entities matched by filter; otherwise, false.</returns>
        bool HasPermissions<TEntity>(Expression<Func<Envelope<TEntity>, bool>> filter, Operations operations);

        /// <summary>
        /// Checks if the current user has permissions to perform given operations on specified entity. This method is only available for runtimes that implement ACL.
        /// </summary>
        /// <returns>True if current user has these operations on every existing entities matched by filter; otherwise, false.</returns>
        Task<bool> HasPermissionsAsync<TEntity>(Expression<Func<Envelope<TEntity>, bool>> filter, Operations operations);

        /// <summary>
        /// Checks if the current user has permissions to perform given operations at the collection level. This method is only available for runtimes that implement ACL.
        /// </summary>
        /// <returns>True if current user has these operations; otherwise, false.</returns>
        bool HasCollectionPermissions<TEntity>(Operations operations);

        /// <summary>
        /// Checks if the current user has permissions to perform given operations at the collection level. This method is only available for runtimes that implement ACL.
        /// </summary>
        /// <returns>True if current user has these operations; otherwise, false.</returns>
        Task<bool> HasCollectionPermissionsAsync<TEntity>(Operations operations);

        /// <summary>
        /// Gets the effective Operations that the current user has on collection of entities. This method is only available for runtimes that implement ACL.
        /// </summary>
        Operations GetEffectiveCollectionOperations<TEntity>();

        /// <summary>
        /// Gets the effective Operations that the current user has on collection of entities. This method is only available for runtimes that implement ACL.
        /// </summary>
        Task<Operations> GetEffectiveCollectionOperationsAsync<TEntity>();

        /// <summary>
        /// Gets the effective Operations that the current user has on entity with specified ID (latest revision). This method is only available for runtimes that implement ACL.
        /// </summary>
        Operations GetEffectiveOperations<TEntity>(string id);

        /// <summary>
        /// Gets the effective Operations that the current user has on entity with specified ID (latest revision). This method is only available for runtimes that implement ACL.
        /// </summary>
        Task<Operations> GetEffectiveOperationsAsync<TEntity>(string id);

        /// <summary>
        /// Gets the effective Operations that the current user has on entity. This method is only available for runtimes that implement ACL.
        /// </summary>
        Operations GetEffectiveOperations<TEntity>(Envelope<TEntity> envelope);

        /// <summary>
        /// Gets the effective Operations that the current user has on entity. This method is only available for runtimes that implement ACL.
        /// </summary>
        Task<Operations> GetEffectiveOperationsAsync<TEntity>(Envelope<TEntity> envelope);

        /// <summary>
        /// Gets an IDictionary with key of entity IDs, and value of Operations that the current user has on entities. This method is only available for runtimes that implement ACL.
        /// </summary>
        IReadOnlyDictionary<string, Operations> GetEffectiveOperationsTable<TEntity>(Expression<Func<Envelope<TEntity>, bool>> filter);

        /// <summary>
        /// Gets an IDictionary with key of entity IDs, and value of Operations that the current user has on entities. This method is only available for runtimes that implement ACL.
        /// </summary>
        Task<IReadOnlyDictionary<string, Operations>> GetEffectiveOperationsTableAsync<TEntity>(Expression<Func<Envelope<TEntity>, bool>> filter);

        /// <summary>
        /// Gets an IDictionary with keys of role, and values of Operations that the role has on the entity. This method is only available for runtimes that implement ACL.
        /// </summary>
        IReadOnlyDictionary<string, Operations> GetAclEntries<TEntity>(string id);

        /// <summary>
        /// Gets an IDictionary with keys of role, and values of Operations that the role has on the entity. This method is only available for runtimes that implement ACL.
        /// </summary>
        Task<IReadOnlyDictionary<string, Operations>> GetAclEntriesAsync<TEntity>(string id);

        /// <summary>
        /// Gets an IDictionary with keys of role, and values of Operations that the role has on the entity. This method is only available for runtimes that implement ACL.
        /// </summary>
        IReadOnlyDictionary<string, Operations> GetAclEntries<TEntity>(Envelope<TEntity> envelope);

        /// <summary>
        /// Gets an IDictionary with keys of role, and values of Operations that the role has on the entity. This method is only available for runtimes that implement ACL.
        /// </summary>
        Task<IReadOnlyDictionary<string, Operations>> GetAclEntriesAsync<TEntity>(Envelope<TEntity> envelope);

        /// <summary>
        /// Gets an IDictionary with keys of ID of entities, and values of IDictionary. The inner IDictionary has keys of roles and values of Operations that the role has on the entity. This method is only available for runtimes that implement ACL.
        /// </summary>
        IReadOnlyDictionary<string, IReadOnlyDictionary<string, Operations>> GetAclEntriesTable<TEntity>(Expression<Func<Envelope<TEntity>, bool>> filter);

        /// <summary>
        /// Gets an IDictionary with keys of ID of entities, and values of IDictionary. The inner IDictionary has keys of roles and values of Operations that the role has on the entity. This method is only available for runtimes that implement ACL.
        /// </summary>
        Task<IReadOnlyDictionary<string, IReadOnlyDictionary<string, Operations>>> GetAclEntriesTableAsync<TEntity>(Expression<Func<Envelope<TEntity>, bool>> filter);

        /// <summary>
        /// Gets an IDictionary with keys of roles, and values of Operations that the role has on collection of the entities. This method is only available for runtimes that implement ACL.
        /// </summary>
        IReadOnlyDictionary<string, Operations> GetCollectionAclEntries<TEntity>();

        /// <summary>
        /// Gets an IDictionary with keys of roles, and values of Operations that the role has on collection of the entities. This method is only available for runtimes that implement ACL.
        /// </summary>
        Task<IReadOnlyDictionary<string, Operations>> GetCollectionAclEntriesAsync<TEntity>();

        /// <summary>
        /// Changes permission on collection-level entity for role. Note: In order to change ACL entry settings, current user must have ChangePermission privilege on the entity.
        /// </summary>
        void ChangeCollectionPermission<TEntity>(string role, Operations operations);

        /// <summary>
        /// Changes permission on collection-level entity for role. Note: In order to change ACL entry settings, current user must have ChangePermission privilege on the entity.
        /// </summary>
        Task ChangeCollectionPermissionAsync<TEntity>(string role, Operations operations);

        /// <summary>
        /// Changes permission on entity for role. Note: In order to change ACL entry settings, current user must have ChangePermission privilege on the entity.
        /// </summary>
        void ChangePermission<TEntity>(string id, string role, Operations operations);

        /// <summary>
        /// Changes permission on entity for role. Note: In order to change ACL entry settings, current user must have ChangePermission privilege on the entity.
        /// </summary>
        Task ChangePermissionAsync<TEntity>(string id, string role, Operations operations);

        /// <summary>
        /// Changes permission on entity for role. Note: In order to change ACL entry settings, current user must have ChangePermission privilege on the entity.
        /// </summary>
        void ChangePermission<TEntity>(Envelope<TEntity> envelope, string role, Operations operations);

        /// <summary>
        /// Changes permission on entity for role. Note: In order to change ACL entry settings, current user must have ChangePermission privilege on the entity.
        /// </summary>
        Task ChangePermissionAsync<TEntity>(Envelope<TEntity> envelope, string role, Operations operations);

        /// <summary>
        /// Changes owner user on entity. Ownership grants ChangePermission privilege on the entity.
        /// </summary>
        void ChangeOwner<TEntity>(string id, string userKey);

        /// <summary>
        /// Changes owner user on entity. Ownership grants ChangePermission privilege on the entity.
        /// </summary>
        Task ChangeOwnerAsync<TEntity>(string id, string userKey);

        /// <summary>
        /// Changes owner user on entity. Ownership grants ChangePermission privilege on the entity.
        /// </summary>
        void ChangeOwner<TEntity>(Envelope<TEntity> envelope, string userKey);

        /// <summary>
        /// Changes owner user on entity. Ownership grants ChangePermission privilege on the entity.
        /// </summary>
        Task ChangeOwnerAsync<TEntity>(Envelope<TEntity> envelope, string userKey);

        /// <summary>
        /// Apply changed operations to session.
        /// </summary>
        void ApplyChanges();

        /// <summary>
        /// Apply changed operations to session.
        /// </summary>
        Task ApplyChangesAsync();

        /// <summary>
        /// Gets a session on behalf of specific user, and allow using its permissions on entities for the duration of the session.
        /// </summary>
        IStorageSession Impersonate(IUser user);
    }
}
