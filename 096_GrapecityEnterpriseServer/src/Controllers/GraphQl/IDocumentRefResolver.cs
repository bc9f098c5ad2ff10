/*
 * Resolves which documents a set of documents refers to, keyed by workspace id and revision.
 */
using System.Linq;
using System.Collections.Generic;
using GrapeCity.Enterprise.Storage.Facade;
using System.Collections.Concurrent;

namespace Grapecity.Enterprise.Server.Controllers.GraphQl
{
    internal interface IDocumentRefResolver
    {
        /// <summary>
        /// An ILookup returns an empty sequence for a missing key, so unresolved ids need no null
        /// check.
        /// </summary>
        ILookup<(string workspaceId, int revision), DocumentRefDescriptionExt> Resolve
            (IEnumerable<(string workspaceId, int revision)> primaryDocIds, bool includeIndirectReference = true,bool isDraft=false);
    }
}
