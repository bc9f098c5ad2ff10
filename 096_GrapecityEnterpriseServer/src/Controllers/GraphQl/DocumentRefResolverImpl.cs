/*
 * Resolves the documents referenced by a set of primary documents and returns them as a lookup
 * keyed by each primary document's id and version. Resolve walks the reference graph
 * breadth-first: each round asks GetDocRefFromDatabase for the references of the current frontier,
 * and TryAddToRootGroupIfNotExists files them under their root in _groupedRefDict. Only newly
 * filed references become the next frontier. After the walk, effective permissions for every
 * referenced id are fetched once, and each root's references are projected into
 * DocumentRefDescriptionExt values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.Enterprise.Storage.Facade;
using Grapecity.Enterprise.Server.Storage;

namespace Grapecity.Enterprise.Server.Controllers.GraphQl
{
    internal class DocumentRefResolverImpl
    {
        private readonly IStorageSession _session;
        private readonly IEnumerable<(string Id, int Version)> _primaryDocIds;
        private readonly bool _includeIndirectReference;
        private readonly bool _isDraft;

        /// <summary>
        /// Accumulates, per root (id, version), the references found for it across all rounds of
        /// Resolve; the permission step and the final projection both read from it.
        /// </summary>
        private Dictionary<(string, int), List<ReferenceItem>> _groupedRefDict = new Dictionary<(string, int), List<ReferenceItem>>();

        /// <summary>
        /// Leaves _isDraft false, so every round reads published DocumentReference rows.
        /// </summary>
        public DocumentRefResolverImpl(IStorageSession session,
            IEnumerable<(string Id, int Version)> primaryDocIds,
            bool includeIndirectReference)
        {
            _session = session;
            _primaryDocIds = primaryDocIds;
            _includeIndirectReference = includeIndirectReference;
        }

        public DocumentRefResolverImpl(IStorageSession session,
            IEnumerable<(string Id, int Version)> primaryDocIds,
            bool includeIndirectReference,
            bool isDraft)
        {
            _session = session;
            _primaryDocIds = primaryDocIds;
            _includeIndirectReference = includeIndirectReference;
            _isDraft = isDraft;
        }
        /// <summary>
        /// Each primary document starts as its own root. One round runs when indirect references
        /// are off; otherwise rounds continue until a round files nothing new. Returns an empty
        /// lookup when no references are found.
        /// </summary>
        public ILookup<(string, int), DocumentRefDescriptionExt> Resolve()
        {
            var masterDocIds = _primaryDocIds.Select(i => new DocIdWithRoot { DocId = i.Id, DocVersion = i.Version, RootId = i.Id, RootVersion = i.Version }).ToList();

            var firstTime = true;

            while (masterDocIds.Any())
            {
                // Only the first round reads draft references when _isDraft is set; references
                // reached from there are followed through published references.
                var dbResolved = _isDraft && firstTime ? GetDocRefFromDatabase<DocumentDraftReference>(masterDocIds, firstTime) : GetDocRefFromDatabase<DocumentReference>(masterDocIds, firstTime);

                // Safe to clear here because dbResolved was already materialized into a list
                // inside GetDocRefFromDatabase.
                masterDocIds.Clear();

                foreach (var group in dbResolved)
                {
                    var (id, version) = group.Key;

                    foreach (var docRef in group)
                    {
                        // A reference already filed under this root is not queued again, which is
                        // what lets the loop end on cyclic references.
                        if (TryAddToRootGroupIfNotExists(id, version, docRef))
                        {
                            var rootId = id;
                            var rootVersion = version;

                            // The referenced document joins the next frontier but keeps the
                            // current root, so its own references are filed under the same primary
                            // document.
                            masterDocIds.Add(new DocIdWithRoot
                            {
                                DocId = docRef.Reference.RefId,
                                DocVersion = docRef.Reference.RefVersion,
                                RootId  = rootId,
                                RootVersion = rootVersion
                            });
                        }
                    }
                }

                firstTime = false;

                // Without indirect references, only the direct children gathered in the first
                // round are kept.
                if (!_includeIndirectReference)
                    break;
            }

            if(!_groupedRefDict.Any())
                return Enumerable.Empty<DocumentRefDescriptionExt>()
                    .ToLookup(x => (string.Empty, 0));

            // Ids are deduplicated across all roots, so a document referenced from several roots
            // is looked up once.
            var docsToGetPermission = _groupedRefDict.SelectMany(p => p.Value).Select(dr => dr.Reference.RefId).Distinct().ToList();

            var permissionDict = new Dictionary<string, Operations>();

            // Up to five ids are queried one by one; more than five use a single table query
            // filtered by id.
            if(docsToGetPermission.Count <= 5)
            {
                foreach(var d in docsToGetPermission)
                {
                    var ops = _session.GetEffectiveOperations<Document>(d);

                    permissionDict.TryAdd(d, ops);
                }
            }
            else
            {
                var permissionDocumentDict = _session.GetEffectiveOperationsTable<Document>(env => docsToGetPermission.Contains(env.Id));

                permissionDocumentDict.Keys.ToList().ForEach(k =>
                {
                    permissionDict.TryAdd(k, permissionDocumentDict[k]);
                });
            }

            var result = _groupedRefDict.SelectMany(p =>
                            {
                                // A reference can be filed twice under one root, once as direct
                                // and once as indirect; grouping by id and version keeps only the
                                // first one added. Because direct children are filed in the first
                                // round, the direct entry wins.
                                return p.Value.GroupBy(docRef => new { RefId = docRef.Reference.RefId, RefVersion = docRef.Reference.RefVersion })
                                            .Select(g => g.First())
                                            .Select(x => new
                                            {
                                                Key = p.Key,
                                                Value = new DocumentRefDescriptionExt
                                                {
                                                    Description = new DocumentRefDescription
                                                    {
                                                        DocumentId = x.Reference.RefId,
                                                        DocumentRev = x.Reference.RefVersion,
                                                        ResourceName = x.Reference.ResourceName,
                                                        DocumentType = x.Reference.ResourceType,
                                                        DocumentName = x.ReferencedDocumentName,
                                                        DocumentMeta = x.ReferencedDocumentMeta
                                                    },
                                                    ContentUri = new Uri($"/api/documents/{x.Reference.RefId}?rev={x.Reference.RefVersion}", UriKind.Relative),
                                                    MinimalPermission = ((int)permissionDict[x.Reference.RefId] & 2) == 2,
                                                    Permission = permissionDict[x.Reference.RefId].ToStringValue(),
                                                    IsDirectChild = x.IsDirectChild,
                                                }
                                            });
                            }).ToLookup(pair => pair.Key, pair => pair.Value);
            return result;
        }

        /// <summary>
        /// Creates the root's list on first use. Duplicates are detected by a linear scan matching
        /// IsDirectChild, RefId and RefVersion. Returns true only when the item was added.
        /// </summary>
        private bool TryAddToRootGroupIfNotExists(string rootId, int rootVersion, ReferenceItem docRef)
        {
            List<ReferenceItem> docRefList;

            if (!_groupedRefDict.TryGetValue((rootId, rootVersion), out docRefList))
            {
                docRefList = new List<ReferenceItem>();
                _groupedRefDict[(rootId, rootVersion)] = docRefList;
            }

            var alredyExists = docRefList.Any(s => s.IsDirectChild == docRef.IsDirectChild && s.Reference.RefId == docRef.Reference.RefId && s.Reference.RefVersion == docRef.Reference.RefVersion);

            if (!alredyExists)
            {
                docRefList.Add(docRef);
                return true;
            }

            return false;
        }

        private class ReferenceItem
        {
            public DocumentReference Reference;
            public string ReferencedDocumentName;
            public string ReferencedDocumentMeta;
            /// <summary>
            /// True only for references found in the first round of Resolve, that is, references
            /// held directly by the root.
            /// </summary>
            public bool IsDirectChild;
        }

        /// <summary>
        /// Returns references grouped by root (id, version), with one item per root that reached
        /// the referencing document. The result is materialized before the impersonated session is
        /// disposed.
        /// </summary>
        private IEnumerable<IGrouping<(string,int), ReferenceItem>> GetDocRefFromDatabase<P>(IEnumerable<DocIdWithRoot> masterDocIds, bool firstTime) where P : DocumentReference
        {
            // Keys concatenate id and version text, for example "doc1" and 3 give "doc13",
            // matching the same concatenation in the query. Rows are later matched on id and
            // version separately, so a row that only matches the concatenated text contributes
            // nothing.
            var keys = masterDocIds.Select(i => i.DocId + i.DocVersion.ToString()).Distinct().ToList();

            // The reference and document queries run as Users.LocalAdmin; permissions are applied
            // later through _session in Resolve.
            using (var docsession = _session.Impersonate(Users.LocalAdmin))
            {
                var docRefs = docsession.Query<P>()
                .Where(dr => keys.Contains(dr.Value.DocumentId + dr.Value.DocumentVersion));

                var docs = docsession.Query<Document>();

                // An inner join on the referenced id, so a reference whose target document is not
                // found in the Document query yields no row. A null Meta becomes an empty string.
                var joined = docRefs.Join(docs,
                        docRef => new { Id = docRef.Value.RefId },
                        refDoc => new { Id = refDoc.Id },
                        (docRef, refDoc) => new
                        {
                            Reference = docRef.Value,
                            RefDocName = refDoc.Value.Title,
                            RefDocMeta = refDoc.Value.Meta ?? ""
                        });

                var documentRefListResolved = new List<(string, int, ReferenceItem)>();

                try
                {
                    foreach(var dbRef in joined.ToList())
                    {
                        var docRefId = typeof(P).Equals(typeof(DocumentDraftReference)) ? (dbRef.Reference as DocumentDraftReference).DocumentId : dbRef.Reference.DocumentId;

                        // Several frontier entries can share a document with different roots, so
                        // one database row can yield several items, one per root.
                        var matches = masterDocIds.Where(d => d.DocId == docRefId && d.DocVersion == dbRef.Reference.DocumentVersion).Select(d => new { RootId = d.RootId, RootVersion = d.RootVersion }).ToList();

                        foreach (var m in matches)
                        {
                            documentRefListResolved.Add((m.RootId, m.RootVersion, new ReferenceItem
                            {
                                Reference = dbRef.Reference,
                                IsDirectChild = firstTime,
                                ReferencedDocumentName = dbRef.RefDocName,
                                ReferencedDocumentMeta = dbRef.RefDocMeta
                            }));
                        }
                    }


                }
                catch
                {
                    throw;
                    
                }

                // Tuple items 1 and 2 are the root id and version; item 3 is the ReferenceItem.
                var grouped = documentRefListResolved.GroupBy(tup => (tup.Item1, tup.Item2), tup => tup.Item3);

                return grouped.ToList();
            }
        }

        /// <summary>
        /// A frontier entry: the document whose references are looked up next, plus the primary
        /// document they are filed under.
        /// </summary>
        private class DocIdWithRoot
        {
            public string DocId;
            public int DocVersion;
            public string RootId;
            public int RootVersion;
        }
    }
}
