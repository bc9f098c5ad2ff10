/*
 * Storage operations on custom permissions per document, extending ICustomPermissionService. Every
 * method takes the IStorageSession to work in as its first argument. Lookups go by document id and
 * role, by lists of ids and roles, by role alone, or by matching a whole permission. Removal can
 * target one entry or every entry of a document.
 */
using System.Collections.Generic;
using GrapeCity.Enterprise.Storage.Facade;
using Grapecity.Enterprise.Server.Storage;
namespace Grapecity.Enterprise.Server.Services
{
    public interface IDocumentCustomPermissionsCRUDService : ICustomPermissionService
    {
        void Add(IStorageSession session, DocumentCustomPermission customPermission);
        void Update(IStorageSession session, DocumentCustomPermission customPermission);
        void Remove(IStorageSession session, DocumentCustomPermission customPermission);
        void RemoveByDocumentId(IStorageSession session, string documentId);
        List<DocumentCustomPermission> GetByDocumentIdAndRole(IStorageSession session, string documentId, string role);
        List<DocumentCustomPermission> GetByDocumentIdsAndRoles(IStorageSession session, List<string> documentIds, List<string> roles);
        DocumentCustomPermission GetByDocumentIdRoleAndPermission(IStorageSession session, DocumentCustomPermission customPermission);
        List<DocumentCustomPermission> GetByRole(IStorageSession session, string role);
    }

}
