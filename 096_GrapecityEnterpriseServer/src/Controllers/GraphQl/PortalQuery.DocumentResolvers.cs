/*
 * Resolves document-related GraphQL portal fields from the storage session held in the query
 * context. The single-item resolvers parse an id into a document reference and load a document,
 * draft or soft-deleted document. They return it only when its document type is a key among the
 * licensed plugins' document types, and return null on a bad id or any load failure. The remaining
 * resolvers count drafts, search titles, and list document types and plugin resource collections,
 * each optionally narrowed by an argument.
 */
using GraphQL;
using GraphQL.Types;
using Grapecity.Enterprise.Server.GraphQL;
using Grapecity.Enterprise.Server.Plugins;
using Grapecity.Enterprise.Server.Storage;
using GrapeCity.Enterprise.Storage.Extension;
using GrapeCity.Enterprise.Storage.Facade;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Grapecity.Enterprise.Server.Controllers.GraphQl
{
    public partial class PortalQuery : ObjectGraphType
    {
        #region [Document & Folder]

        private static object ResolveDocument(IResolveFieldContext<object> context)
        {
            var queryContext = context.GetQueryContext() as QueryContext;
            var session = queryContext.StorageSession;
            var id = context.GetArgument<string>("id");
            var deleted = context.GetArgument<bool>("deleted");
            // IsDraft overwrites id, and the rewritten value is what gets parsed, so the draft
            // flag has to be taken before TryParse runs.
            var isDraft = DocumentDraft.IsDraft(id, out id);
            if (!StorageDocumentId.TryParse(id, out var documentRef))
                return null;

            // These are the document type keys of all licensed plugins; a document whose type is
            // not in this set resolves to null.
            var documentTypes = queryContext.Services.GetRequiredService<ILicensedPlugins>()
                .SelectMany(m => m.DocumentTypes)
                .Select(t => t.Key)
                .ToHashSet();

            try
            {
                if (isDraft)
                {
                    var draft = session.Get<DocumentDraft>(documentRef.DocId, documentRef.Revision);
                    var document = new Revision<Document>();
                    // Builds a Revision<Document> by copying each of its properties from the
                    // draft's property with the same name via reflection. If the draft lacks a
                    // matching name, FirstOrDefault yields null, GetValue throws, and the catch
                    // returns null.
                    var draftProps = draft.GetType().GetProperties().ToList();
                    foreach (var prop in document.GetType().GetProperties())
                    {
                        var value = draftProps.FirstOrDefault(m => m.Name == prop.Name).GetValue(draft);
                        // Only RefId is changed, by passing it through AddPrefix, so the copied
                        // document keeps the draft form of its reference.
                        value = prop.Name == "RefId" ? DocumentDraft.AddPrefix(value.ToString()) : value;
                        prop.SetValue(document, value);
                    }
                    return documentTypes.Contains(document.Value.DocumentType)
                        ? EnvelopRevisionConvert.CastToEnvelope(document)
                        : null;
                }

                Envelope<Document> envelope = null;
                if (deleted)
                {
                    // The soft-deleted lookup matches on DocId alone; any revision in the parsed
                    // id is ignored here.
                    var deletedDoc = session.QuerySoftDeleted<Document>().FirstOrDefault(d => d.Id == documentRef.DocId);
                    if (deletedDoc == null)
                        return null;
                    envelope = deletedDoc;
                }
                else
                {
                    envelope = EnvelopRevisionConvert.CastToEnvelope(session.Get<Document>(documentRef.DocId, documentRef.Revision));
                }
                return documentTypes.Contains(envelope.Value.DocumentType) ? envelope : null;
            }
            catch
            {
                // Any exception from loading or copying, such as a missing document or revision,
                // turns into a null field result.
                return null;
            }
        }

        private static object ResolveDocumentDraft(IResolveFieldContext<object> context)
        {
            var queryContext = context.GetQueryContext() as QueryContext;
            // Drafts are read through ExecuteSession, not the StorageSession used by the other
            // resolvers.
            var session = queryContext.ExecuteSession;
            var id = context.GetArgument<string>("id");
            id = DocumentDraft.ParseId(id);
            if (!StorageDocumentId.TryParse(id, out var documentRef))
                return null;

            var documentTypes = queryContext.Services.GetRequiredService<ILicensedPlugins>()
                .SelectMany(m => m.DocumentTypes)
                .Select(t => t.Key)
                .ToHashSet();

            try
            {
                Revision<DocumentDraft> draft;
                // With a revision in the id, that exact revision is loaded; without one, the
                // current envelope is fetched and converted to a revision.
                if (documentRef.Revision.HasValue)
                    draft = session.Get<DocumentDraft>(documentRef.DocId, documentRef.Revision);
                else
                    draft = EnvelopRevisionConvert.CastToRevision(session.Get<DocumentDraft>(documentRef.DocId));
                return documentTypes.Contains(draft.Value.DocumentType) ? draft : null;
            }
            catch
            {
                return null;
            }
        }

        private static DateTime GetDraftModified(Revision<DocumentDraft> draft)
        {
            return draft.Modified;
        }

        private static object ResolveDraftCount(IResolveFieldContext<object> context)
        {
            var typesArg = context.GetArgument<string>("types");
            // A null or empty types argument gives an empty array, so the filter below matches no
            // draft and the count is 0. For example, "a,,b" yields the two types a and b.
            var types = !string.IsNullOrEmpty(typesArg)
                ? typesArg.Split(",", StringSplitOptions.RemoveEmptyEntries)
                : new string[0];
            var queryContext = context.GetQueryContext() as QueryContext;
            var isMobile = queryContext.IsMobileRequest;
            var session = queryContext.StorageSession;

            // Draft references that point to soft-deleted documents are dropped, so their drafts
            // are not counted.
            var softDelIds = session.QuerySoftDeleted<Document>().Select(d => d.Id).ToList();
            var drafts = session.Query<DocumentDraft>();
            var draftRefs = session.Query<DocumentToDraftRef>().Where(dtd => !softDelIds.Contains(dtd.Value.DocumentId));

            // The join keeps only drafts named by some DocumentToDraftRef, and a draft named by
            // two references is counted twice. On mobile requests a null HideOnMobile still counts
            // as visible.
            var query = from doc in drafts
                        join draftRef in draftRefs on doc.Id equals draftRef.Value.DraftId
                        where types.Contains(doc.Value.DocumentType) && (!isMobile || doc.Value.HideOnMobile != true)
                        select doc;
            // LicenseDocFilter.ApplyExtFilter narrows the query further using the HTTP context
            // before Count runs.
            query = LicenseDocFilter.ApplyExtFilter(query, queryContext.HttpContext);
            return query.Count();
        }

        private static object ResolveDocumentsByName(IResolveFieldContext<object> context)
        {
            var name = context.GetArgument<string>("name");
            var session = context.GetQueryContext().StorageSession;
            // Uppercasing both sides makes this a case-insensitive substring match. Unlike
            // ResolveDocument, it applies no licensed-type or soft-delete filter.
            return session.Query<Document>()
                .Where(doc => doc.Value.Title.ToUpper().Contains(name.ToUpper()))
                .ToArray();
        }

        private static object ResolveDocumentTypes(IResolveFieldContext<object> context)
        {
            var queryContext = context.GetQueryContext();
            IReadOnlyCollection<Plugins.DocumentType> docTypes = GraphqlImpl.GetKnownDocumentTypes(queryContext.Services);
            var key = context.GetArgument<string>("key");
            if (key != null)
            {
                // Keys may be separated by commas or semicolons, so "a;b,c" gives three keys, each
                // compared exactly. A null key returns every known type.
                var keys = key.Split(',', ';');
                docTypes = docTypes.Where(docType => keys.Contains(docType.Key)).ToArray();
            }
            return docTypes;
        }

        private static object ResolveResourceCollections(IResolveFieldContext<object> context)
        {
            var queryContext = context.GetQueryContext();
            var plugins = queryContext.Services.GetService<ILicensedPlugins>();
            var name = context.GetArgument<string>("name");
            var resources = plugins.SelectMany(p => p.ResourceCollections);
            // A null name returns the resource collections of all licensed plugins; otherwise only
            // exact name matches are kept.
            if (name == null)
                return resources;
            return resources.Where(r => r.Name == name);
        }

        #endregion
    }
}
