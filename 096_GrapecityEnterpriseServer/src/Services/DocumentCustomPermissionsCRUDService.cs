/*
 * Reads and writes per-document permission grants, each a DocumentId, Role and Permission triple,
 * through a session the caller supplies. Queries filter by document, role or both and unwrap
 * values from their envelopes. Writes first locate the stored envelope, since deletes and updates
 * act on envelopes. No method here calls ApplyChanges, so the changes they stage take effect only
 * when the session's owner applies them.
 */
using Grapecity.Enterprise.Server.Storage;
using GrapeCity.Enterprise.Storage.Facade;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Grapecity.Enterprise.Server.Services
{
    public class DocumentCustomPermissionsCRUDService : IDocumentCustomPermissionsCRUDService, ICustomPermissionService
    {
        /// <summary>
        /// Builds the record and delegates. It does not check for an identical existing grant, so
        /// calling it twice stores a duplicate.
        /// </summary>
        public void Add(IStorageSession session, string documentId, string role, string permission)
        {
            Add(session, new DocumentCustomPermission()
            {
                DocumentId = documentId,
                Role = role,
                Permission = permission
            });
        }
        public void Add(IStorageSession session, DocumentCustomPermission customPermission)
        {
            session.Add(customPermission);
        }
        public List<DocumentCustomPermission> GetByDocumentId(IStorageSession session, string documentId)
        {
            return session.Query<DocumentCustomPermission>().Where(m => m.Value.DocumentId == documentId).Select(m => m.Value).ToList();
        }
        /// <summary>
        /// A grant matches if its document is anywhere in the list, so an empty list returns
        /// nothing.
        /// </summary>
        public List<DocumentCustomPermission> GetByDocumentIds(IStorageSession session, List<string> documentIds)
        {
            return session.Query<DocumentCustomPermission>().Where(m => documentIds.Contains(m.Value.DocumentId)).Select(m => m.Value).ToList();
        }
        public List<DocumentCustomPermission> GetByDocumentIdAndRole(IStorageSession session, string documentId, string role)
        {
            return session.Query<DocumentCustomPermission>().Where(m => m.Value.DocumentId == documentId && m.Value.Role == role).Select(m => m.Value).ToList();
        }
        public List<DocumentCustomPermission> GetByDocumentIdsAndRoles(IStorageSession session, List<string> documentIds, List<string> roles)
        {
            // Both conditions must hold: documents [d1, d2] with roles [editor] return only editor
            // grants on d1 or d2.
            return session.Query<DocumentCustomPermission>().Where(m => documentIds.Contains(m.Value.DocumentId) && roles.Contains(m.Value.Role)).Select(m => m.Value).ToList();
        }
        public DocumentCustomPermission GetByDocumentIdRoleAndPermission(IStorageSession session, DocumentCustomPermission customPermission)
        {
            // Matches all three fields and returns the first hit's value, or null if there is
            // none.
            var customPermissionEnvelope = session.Query<DocumentCustomPermission>().FirstOrDefault(m => m.Value.DocumentId == customPermission.DocumentId && m.Value.Role == customPermission.Role && m.Value.Permission == customPermission.Permission);
            if (customPermissionEnvelope == null)
            {
                return null;
            }
            return customPermissionEnvelope.Value;
        }
        public List<DocumentCustomPermission> GetByRole(IStorageSession session, string role)
        {
            return session.Query<DocumentCustomPermission>().Where(m => m.Value.Role == role).Select(m => m.Value).ToList();
        }
        public void Remove(IStorageSession session, DocumentCustomPermission customPermission)
        {
            // Only the first matching envelope is deleted, so any duplicates of the same triple
            // remain after one call.
            var customPermissionEnvelope = session.Query<DocumentCustomPermission>().FirstOrDefault(m => m.Value.DocumentId == customPermission.DocumentId && m.Value.Role == customPermission.Role && m.Value.Permission == customPermission.Permission);
            if (customPermissionEnvelope != null)
            {
                session.Delete(customPermissionEnvelope);
            }
        }
        public void RemoveByDocumentId(IStorageSession session, string documentId)
        {
            // Loads every envelope for the document, then stages one delete per envelope. A
            // document with no grants stages nothing.
            List<Envelope<DocumentCustomPermission>> customPermissionEnvelopes = session.Query<DocumentCustomPermission>().Where(m => m.Value.DocumentId == documentId).ToList();
            if (customPermissionEnvelopes != null)
            {
                foreach (var envelope in customPermissionEnvelopes)
                {
                    session.Delete(envelope);
                }
            }
        }
        public void Update(IStorageSession session, DocumentCustomPermission customPermission)
        {
            // Matches on document and role only, ignoring the incoming Permission. Only the first
            // grant for that role is overwritten, and nothing is added when none exists.
            var customPermissionEnvelope = session.Query<DocumentCustomPermission>().FirstOrDefault(m => m.Value.DocumentId == customPermission.DocumentId && m.Value.Role == customPermission.Role);
            if (customPermissionEnvelope != null)
            {
                // The value is changed in place on the loaded envelope, which is then passed to
                // Update so the session stages the change.
                customPermissionEnvelope.Value.Permission = customPermission.Permission;
                session.Update(customPermissionEnvelope);
            }
        }
    }
}
