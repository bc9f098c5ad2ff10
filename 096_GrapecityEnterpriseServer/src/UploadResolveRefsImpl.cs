/*
 * Resolves the references that uploaded files make to other resources, against files in the same
 * upload session and against stored documents, and records each result as a ResolvedResourceRef
 * with a ResolvePriority. The session methods and ResolveNameRefsWithinDb rank candidates with
 * IsResourceCompatible, which matches by name and document type, while ResolveDbRefsWithinDb
 * matches by stored id and version instead. The four resolving methods require their new or target
 * file to be in the Validated state and throw ArgumentException otherwise. RemoveRefsToFileAsync
 * works the other way, dropping resolutions that point at a removed file and reporting which files
 * lost them.
 */
using System;
using UploadService = Grapecity.Enterprise.Server.Services.UploadService;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using GrapeCity.Enterprise.Storage.Facade;
using Grapecity.Enterprise.Server.Plugins;
using Grapecity.Enterprise.Server.Services;
using Grapecity.Enterprise.Server.Storage;

internal static class UploadResolveRefsImpl
{
    /// <summary>
    /// Names in IsResourceCompatible are compared with invariant-culture case-insensitive matching,
    /// so "Report" equals "report"; document-type keys there use OrdinalIgnoreCase instead.
    /// </summary>
    private static readonly StringComparer _nameComparer = StringComparer.InvariantCultureIgnoreCase;

    /// <summary>
    /// Member order matters: the session and name-based DB methods compare levels with &lt; and
    /// &gt;=, so a later member counts as a better match. IsResourceCompatible only ever returns
    /// None, DocumentTypeCast or Name.
    /// </summary>
    private enum ReferenceCompatibility
    {
        None,
        DocumentTypeCast,
        DocumentType,
        Name,

        // for DB-resolve
        DirectDbWithoutRevision,
        DirectDb
    }

    /// <summary>
    /// Each reference in each listed file is tested against the new file's name, extension and
    /// document type, and the new file becomes its target when it is compatible and ranks above any
    /// existing resolution.
    /// </summary>
    public static async Task ResolveExistingRefsWithNewFileAsync(IEnumerable<UploadService.MultiStateFile> validatedFiles, UploadService.MultiStateFile newValidatedFile, IEnumerable<DocumentType> allDocumentTypes)
    {
        if (newValidatedFile.State != FileState.Validated)
        {
            throw new ArgumentException("MultiStateFile must be in Validated state.");
        }

        foreach (UploadService.MultiStateFile validatedFile in validatedFiles)
        {
            foreach (GuidedResourceRef resourceRef in validatedFile.ValidatedFile.References)
            {
                ReferenceCompatibility matchingLevel = IsResourceCompatible(allDocumentTypes, resourceRef,
                    Path.GetFileNameWithoutExtension(newValidatedFile.Attributes.Name),
                    Path.GetExtension(newValidatedFile.Attributes.Name),
                    newValidatedFile.DocumentType);
                if (matchingLevel == ReferenceCompatibility.None)
                {
                    continue;
                }

                // Only the levels IsResourceCompatible can return are mapped; the DB levels would
                // reach the throwing arm.
                ResolvePriority resolvePriority = matchingLevel switch
                {
                    ReferenceCompatibility.DocumentTypeCast or ReferenceCompatibility.DocumentType => ResolvePriority.SessionDocType,
                    ReferenceCompatibility.Name => ResolvePriority.SessionName,
                    _ => throw new InvalidOperationException("Unexpected priority level.")
                };
                // An existing resolution is replaced only by a strictly higher ResolvePriority
                // value, so an equal-priority match keeps the earlier target.
                if (!validatedFile.ValidatedFile.IsResolvedReference(resourceRef, out ResolvedResourceRef? resolvedRef)
                    || (int) resolvePriority > (int) resolvedRef.ResolvePriority)
                {
                    validatedFile.ValidatedFile.SetResolvedReference(new ResolvedResourceRef(newValidatedFile.Id, resourceRef, resolvePriority));
                    // The content is saved once per changed reference, inside the loop.
                    await validatedFile.UpdateValidatedFileContentAsync();
                    // When the listed file is the new file itself, the new file's object is synced
                    // so it does not keep content from before this change.
                    if (validatedFile.Id == newValidatedFile.Id)
                    {
                        newValidatedFile.SyncValidatedFileContent(validatedFile);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Picks one best session file per reference of the new file; unlike
    /// ResolveExistingRefsWithNewFileAsync it does not compare with an existing resolution and does
    /// not save the file content.
    /// </summary>
    public static void ResolveFileRefsWithinSession(IDictionary<string, UploadService.MultiStateFile> existingFiles, UploadService.MultiStateFile newValidatedFile, IEnumerable<DocumentType> allDocumentTypes)
    {
        if (newValidatedFile.State != FileState.Validated)
        {
            throw new ArgumentException("MultiStateFile must be in Validated state.");
        }

        foreach (GuidedResourceRef resourceRef in newValidatedFile.ValidatedFile.References)
        {
            (string fileId, ReferenceCompatibility Compat)? bestReference = null;

            // The states of existingFiles are not checked here; each file is matched by its
            // Attributes name and DocumentType.
            foreach ((string existingId, UploadService.MultiStateFile file) in existingFiles)
            {
                ReferenceCompatibility matchingLevel = IsResourceCompatible(allDocumentTypes, resourceRef,
                    Path.GetFileNameWithoutExtension(file.Attributes.Name),
                    Path.GetExtension(file.Attributes.Name),
                    file.DocumentType);
                if (matchingLevel == ReferenceCompatibility.None)
                {
                    continue;
                }

                // Strict < keeps the first file found on a tie, so dictionary enumeration order
                // decides between equally good files. Name is the highest level
                // IsResourceCompatible returns, so the break only skips files that could not
                // improve the result.
                if (bestReference == null || bestReference.Value.Compat < matchingLevel)
                {
                    bestReference = (existingId, matchingLevel);

                    // we're satisfied with this one, exit!
                    if (matchingLevel == ReferenceCompatibility.Name)
                    {
                        break;
                    }
                }
            }

            if (bestReference != null)
            {
                // setup resolved ref
                ResolvePriority priority = bestReference.Value.Compat == ReferenceCompatibility.Name ? ResolvePriority.SessionName : ResolvePriority.SessionDocType;
                newValidatedFile.ValidatedFile.SetResolvedReference(new ResolvedResourceRef(bestReference.Value.fileId, resourceRef, priority));
            }
        }
    }

    /// <summary>
    /// Resolves references that carry a DbReference by looking their ids up in storage with a
    /// single query.
    /// </summary>
    public static void ResolveDbRefsWithinDb(IStorageSession storageSession, UploadService.MultiStateFile validatedFile)
    {
        if (validatedFile.State != FileState.Validated)
        {
            throw new ArgumentException("MultiStateFile must be in Validated state.");
        }

        // This takes every reference with a DbReference, whether or not it is already resolved,
        // and is a deferred query enumerated again by the loop below.
        IEnumerable<GuidedResourceRef> unresolvedRefs = validatedFile.ValidatedFile.References
            .Where(r => r.DbReference != null);

        // build a list of ids to search
        List<string> hintIds = unresolvedRefs
            .Where(r => r.DbReference.Id != null)
            .Select(r => r.DbReference.Id)
            .Distinct()
            .ToList();
        // No ids means nothing to look up, so the method returns before querying storage;
        // otherwise the query result is materialized first and the tuples are built in memory.
        if (!hintIds.Any())
        {
            return;
        }

        // otherwise, query the DB
        List<Tuple<string, int>> foundRefs = storageSession.Query<Document>()
            .Where(d => hintIds.Contains(d.Id))
            .Select(d => new {id = d.Id, version = d.Version})
            .ToList().Select(t=>new Tuple<string,int>(t.id, t.version))
            .ToList();

        // fill in refs
        foreach (GuidedResourceRef resourceRef in unresolvedRefs)
        {
            // query with revision
            if (resourceRef.DbReference.Rev != null)
            {
                // With a Rev the stored version must equal it: a reference to id A at Rev 3 stays
                // unresolved if storage holds A at version 4.
                Tuple<string, int> dbResource = foundRefs.FirstOrDefault(tup => tup.Item1 == resourceRef.DbReference.Id && tup.Item2 == resourceRef.DbReference.Rev.Value);
                if (dbResource != null)
                {
                    validatedFile.ValidatedFile.SetResolvedReference(new ResolvedResourceRef(dbResource.Item1, resourceRef, ResolvePriority.DbDirect));
                }
            }
            else
            {
                // or query just with id, if rev is not present
                Tuple<string, int> dbResource = foundRefs.FirstOrDefault(tup => tup.Item1 == resourceRef.DbReference.Id);
                // Without a Rev, any document with the id resolves the reference, at the
                // DbDirectWithoutRev priority rather than DbDirect.
                if (dbResource != null)
                {
                    validatedFile.ValidatedFile.SetResolvedReference(new ResolvedResourceRef(dbResource.Item1, resourceRef, ResolvePriority.DbDirectWithoutRev));
                }
            }
        }
    }

    /// <summary>
    /// Searches stored documents by title for the references still unresolved, picks the best
    /// compatible document for each and records it as DbName or DbDocType.
    /// </summary>
    public static void ResolveNameRefsWithinDb(IStorageSession storageSession, UploadService.MultiStateFile validatedFile, IEnumerable<DocumentType> allDocumentTypes)
    {
        if (validatedFile.State != FileState.Validated)
        {
            throw new ArgumentException("MultiStateFile must be in Validated state.");
        }

        IEnumerable<GuidedResourceRef> unresolvedRefs = validatedFile.ValidatedFile.UnresolvedReferences;
        // Each unresolved reference starts with no candidate; ToDictionary throws if the sequence
        // yields the same reference twice.
        Dictionary<GuidedResourceRef, (string fileId, ReferenceCompatibility Compat)?> bestReferences = unresolvedRefs.ToDictionary(rr => rr, rr => ((string fileId, ReferenceCompatibility Compat)?) null);

        // build a list of titles to search
        List<string> hintTitles = unresolvedRefs
            .Where(r => r.DocumentName != null).Select(r => r.DocumentName.ToLower())
            .Concat(unresolvedRefs.Where(r => r.DocumentName != null).Select(r => Path.GetFileNameWithoutExtension(r.DocumentName).ToLower()))
            .Distinct()
            .ToList();
        // Titles are collected lowercased with and without extension, so DocumentName "Sales.rdlx"
        // searches for "sales.rdlx" and "sales"; with no names at all the storage query is
        // skipped.
        if (!hintTitles.Any())
        {
            return;
        }

        // otherwise, query the DB
        List<(string Id, string Title, string FileExt, string DocumentType)> dbResources = storageSession.Query<Document>()
            .Where(d => hintTitles.Contains(d.Value.Title.ToLower()))
            .Select(d => new {d.Id, d.Value.Title, d.Value.FileExt, d.Value.DocumentType})
            .ToList().Select(t=> (t.Id, t.Title, t.FileExt, t.DocumentType))
            .ToList();

        // select the first best in all resource refs
        foreach ((string Id, string Title, string FileExt, string DocumentType) dbResource in dbResources)
        {
            // A Name match for one reference does not stop the remaining references from being
            // compared with this document.
            foreach (GuidedResourceRef resourceRef in unresolvedRefs)
            {
                // The stored Title serves as the name without extension and FileExt as the
                // extension, which IsResourceCompatible normalizes to start with a dot.
                ReferenceCompatibility matchingLevel = IsResourceCompatible(allDocumentTypes, resourceRef, dbResource.Title, dbResource.FileExt, dbResource.DocumentType);
                if (matchingLevel == ReferenceCompatibility.None)
                {
                    continue;
                }

                // >= keeps the earlier document in query order on a tie, and since Name is the
                // highest level IsResourceCompatible returns, a Name match is never replaced by a
                // later document.
                if (bestReferences[resourceRef] != null && bestReferences[resourceRef].Value.Compat >= matchingLevel)
                {
                    // already better match for this resourceRef
                    continue;
                }

                // this is a better match
                bestReferences[resourceRef] = (dbResource.Id, matchingLevel);

                // we're satisfied with this one, move on to the next reference
                if (matchingLevel == ReferenceCompatibility.Name)
                {
                    continue;
                }
            }
        }

        // setup resolved refs
        foreach ((GuidedResourceRef resourceRef, (string fileId, ReferenceCompatibility Compat)? bestReference) in bestReferences)
        {
            // References with no compatible document stay unresolved.
            if (bestReference != null)
            {
                ResolvePriority priority = bestReference.Value.Compat == ReferenceCompatibility.Name ? ResolvePriority.DbName : ResolvePriority.DbDocType;
                validatedFile.ValidatedFile.SetResolvedReference(new ResolvedResourceRef(bestReference.Value.fileId, resourceRef, priority));
            }
        }
    }

    /// <summary>
    /// Grades how well a candidate fits a reference: the names must match first, then document
    /// types decide between Name and DocumentTypeCast.
    /// </summary>
    private static ReferenceCompatibility IsResourceCompatible(IEnumerable<DocumentType> allDocumentTypes, GuidedResourceRef resourceRef, string fileNameWithoutExtension, string fileExtension, string documentType)
    {
        // Extensions are normalized to a leading dot or empty: "pdf" becomes ".pdf", ".pdf" is
        // kept and null becomes empty.
        fileExtension = fileExtension == null ? string.Empty : (fileExtension.StartsWith('.') ? fileExtension : "." + fileExtension);
        // The reference name matches with or without its extension: DocumentName "Invoice.rdlx" or
        // "Invoice" both match a candidate named "invoice".
        bool nameMatch = _nameComparer.Equals(Path.GetFileNameWithoutExtension(resourceRef.DocumentName), fileNameWithoutExtension)
                         || _nameComparer.Equals(resourceRef.DocumentName, fileNameWithoutExtension);
        if (!nameMatch)
        {
            return ReferenceCompatibility.None;
        }

        // document type covered by the resource reference document type
        bool docTypeCast = allDocumentTypes.Any(dt => string.Equals(dt.Key, resourceRef.Reference.DocumentType, StringComparison.OrdinalIgnoreCase)
                                                && dt.KnownFileTypes.Contains(fileExtension, _nameComparer));

        // or the resource reference document type covered by file document type
        bool docType = allDocumentTypes.Any(dt => string.Equals(dt.BaseDocumentTypeKey, resourceRef.Reference.DocumentType, StringComparison.OrdinalIgnoreCase)
                                                  && (dt.KnownFileTypes.Contains(fileExtension, StringComparer.OrdinalIgnoreCase)
                                                      || string.Equals(dt.Key, documentType, StringComparison.OrdinalIgnoreCase)));
        // docTypeCast holds when the type keyed by the reference's DocumentType lists the
        // extension; docType holds when a type with that BaseDocumentTypeKey lists the extension
        // or is the candidate's own type. For a "report" reference to "Invoice.rdlx", a "report"
        // type listing ".rdlx" gives Name, while only a derived type keyed as the candidate's type
        // gives DocumentTypeCast.
        if (!docTypeCast && !docType)
        {
            return ReferenceCompatibility.None;
        }

        // else we've ascertained we will not accept a documentname-only match
        return docTypeCast ? ReferenceCompatibility.Name : ReferenceCompatibility.DocumentTypeCast;
    }

    /// <summary>
    /// Drops resolutions pointing at removedFileId from the Validated and Valid files and returns
    /// each affected file with its id and the references that pointed there; files in other states
    /// are skipped, and with no matches the list is empty.
    /// </summary>
    public static async Task<IEnumerable<(string fileId, UploadService.MultiStateFile file, IEnumerable<GuidedResourceRef> relatedRefs)>> RemoveRefsToFileAsync(IDictionary<string, UploadService.MultiStateFile> existingFiles, string removedFileId)
    {
        List<(string fileId, UploadService.MultiStateFile file, IEnumerable<GuidedResourceRef> relatedRefs)> affectedFiles = new();
        foreach ((string fileId, UploadService.MultiStateFile file) in existingFiles.Where(kvp => kvp.Value.State is FileState.Validated or FileState.Valid))
        {
            // Valid files are searched through ValidFile, the others through ValidatedFile.
            UploadService.IValidatedFile existingValidatedFile = file.State != FileState.Valid ? file.ValidatedFile : file.ValidFile;
            // r?. skips null entries. relatedRefs is deferred, so it is evaluated again against
            // existingValidatedFile whenever it is enumerated, including by callers of the
            // returned list.
            IEnumerable<GuidedResourceRef> relatedRefs = existingValidatedFile.ResolvedResourceRefs.Where(r => r?.ResourceId.Equals(removedFileId) == true).Select(r => r.ResourceRef);
            if (relatedRefs.Any())
            {
                // first unresolve the file
                if (file.State == FileState.Valid)
                {
                    // A Valid file is unresolved before its ValidatedFile is edited below.
                    await file.UnresolveAsync();
                }

                // then remove the resolved ref
                if (file.ValidatedFile.RemoveResolvedReference(removedFileId))
                {
                    // The content is saved only when RemoveResolvedReference reports that
                    // something was removed.
                    await file.UpdateValidatedFileContentAsync();
                }

                affectedFiles.Add((fileId, file, relatedRefs));
            }
        }

        return affectedFiles;
    }
}
