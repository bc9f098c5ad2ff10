using System;
using System.Collections.Generic;
using System.Linq;
using Grapecity.Enterprise.Server.Storage;
using GrapeCity.Enterprise.Storage.Facade;

namespace Grapecity.Enterprise.Server.Services.ImportExportService;

public partial class ExportService
{
    /// <summary>
    /// Puts the requested documents and every document they reach through their references
    /// (current version's DocumentReference rows) into the context, with the reference trees.
    /// </summary>
    private void FillDocuments(IStorageSession session, string[] ids, ref ExportContext context)
    {
        var (refs, docs) = GenerateReferenceTrees(ReferenceLookup(session, ids), ids);
        context.Refs = refs;
        context.Docs = docs;
    }

    private ExportContext2 CreateExportContext2(IStorageSession session, string[] ids)
    {
        var (refs, docs) = GenerateReferenceTrees(ReferenceLookup(session, ids), ids);
        return new ExportContext2 { Refs = refs, DocIds = docs.Select(d => d.Id).ToList() };
    }

    /// <summary>
    /// For each reachable document id, its (document, referenced document) pairs; a document that
    /// refers to nothing has one pair with a null target. Ids that name no document are left out.
    /// </summary>
    private static ILookup<string, Tuple<Envelope<Document>, Envelope<Document>>> ReferenceLookup(IStorageSession session, IEnumerable<string> ids)
    {
        var pairs = new List<Tuple<Envelope<Document>, Envelope<Document>>>();
        var visited = new HashSet<string>();
        var pending = new Queue<string>(ids.Where(id => !string.IsNullOrEmpty(id)));
        while (pending.Count > 0)
        {
            var id = pending.Dequeue();
            if (!visited.Add(id))
            {
                continue;
            }
            var document = session.Query<Document>().FirstOrDefault(d => d.Id == id);
            if (document == null)
            {
                continue;
            }
            var version = document.Version;
            var targetIds = session.Query<DocumentReference>()
                .Where(r => r.Value.DocumentId == id && r.Value.DocumentVersion == version)
                .Select(r => r.Value.RefId)
                .ToList()
                .Distinct()
                .ToList();
            var targets = targetIds.Count == 0
                ? new List<Envelope<Document>>()
                : session.Query<Document>().Where(d => targetIds.Contains(d.Id)).ToList();
            if (targets.Count == 0)
            {
                pairs.Add(Tuple.Create(document, (Envelope<Document>)null));
            }
            foreach (var target in targets)
            {
                pairs.Add(Tuple.Create(document, target));
                pending.Enqueue(target.Id);
            }
        }
        return pairs.ToLookup(p => p.Item1.Id);
    }
}
