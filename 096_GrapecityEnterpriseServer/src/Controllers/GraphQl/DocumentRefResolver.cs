/*
 * Implements IDocumentRefResolver over a storage session. Each call builds a fresh
 * DocumentRefResolverImpl and returns its lookup of document references, keyed by workspace id and
 * revision.
 */
using System.Collections.Generic;
using System.Linq;
using GrapeCity.Enterprise.Storage.Facade;

namespace Grapecity.Enterprise.Server.Controllers.GraphQl
{
  internal class DocumentRefResolver : IDocumentRefResolver
  {
    private readonly IStorageSession _session;

    public DocumentRefResolver(IStorageSession session)
    {
      _session = session;
    }

    public ILookup<(string workspaceId, int revision), DocumentRefDescriptionExt> Resolve(IEnumerable<(string workspaceId, int revision)> primaryDocIds, bool includeIndirectReference, bool isDraft = false)
    {
        // The draft flag is passed on only when it is true. Otherwise the three-argument
        // constructor is used, and the impl decides the draft behaviour.
        if (isDraft)
            return new DocumentRefResolverImpl(_session, primaryDocIds, includeIndirectReference, isDraft).Resolve();

        DocumentRefResolverImpl impl = new DocumentRefResolverImpl(_session, primaryDocIds, includeIndirectReference);
        return impl.Resolve();
    }
  }
}
