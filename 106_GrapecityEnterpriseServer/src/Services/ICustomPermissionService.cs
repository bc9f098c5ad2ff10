/*
 * Records and reads custom permissions that pair a role with a permission string on a document,
 * one document or a list of them at a time, inside a session the caller supplies.
 */
using Grapecity.Enterprise.Server.Storage;
using GrapeCity.Enterprise.Storage.Facade;
using System.Collections.Generic;

namespace Grapecity.Enterprise.Server.Services;

public interface ICustomPermissionService
{
    void Add(IStorageSession session, string documentId, string role, string permission);
    List<DocumentCustomPermission> GetByDocumentId(IStorageSession session, string documentId);
    List<DocumentCustomPermission> GetByDocumentIds(IStorageSession session, List<string> documentIds);
}
