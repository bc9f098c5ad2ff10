/*
 * Declares one operation that hard-deletes a document inside a storage session.
 */
using GrapeCity.Enterprise.Storage.Facade;

namespace Grapecity.Enterprise.Server.Services;

public interface IDocumentDeleteService
{
    bool HardDeleteDocument(string documentId, IStorageSession session, bool forceDelete);
}
