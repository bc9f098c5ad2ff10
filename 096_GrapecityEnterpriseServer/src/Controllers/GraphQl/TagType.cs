/*
 * Exposes stored tags as GraphQL objects. Besides plain tag properties, it offers three computed
 * fields: the documents under a tag, how many there are, and a display name with language-resource
 * placeholders resolved. The documents and count fields do not query per tag. Each registers a
 * named batch loader in the request's data loader context, so every tag resolved in one request is
 * served by a single query that fills a dictionary keyed by tag id. The untagged id from
 * ServerAsPlugin is a pseudo-tag: it selects documents with no DocumentTag row, while every other
 * id is matched through DocumentTag joins.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Grapecity.Enterprise.Server.Controllers.GraphQl;
using Grapecity.Enterprise.Server.GraphQL;
using Grapecity.Enterprise.Server.Plugins;
using Grapecity.Enterprise.Server.Services;
using Grapecity.Enterprise.Server.Storage;
using GraphQL;
using GraphQL.DataLoader;
using GraphQL.Types;
using Microsoft.Extensions.DependencyInjection;

namespace Grapecity.Enterprise.Server.Controllers.GraphQl
{
    using GrapeCity.Enterprise.Storage.Extension;
    using GrapeCity.Enterprise.Storage.Facade;

    /// <summary>
    /// GraphQL object type whose source is an envelope around a Tag; the id is read from the
    /// envelope and the other properties from its Value.
    /// </summary>
    class TagType : ObjectGraphType<GrapeCity.Enterprise.Storage.Facade.Envelope<Tag>>
    {
        public TagType()
        {
            // Taken from the envelope rather than the Tag value, so it is the storage key that the
            // batch loaders below receive as input.
            Field<StringGraphType>("id", "Tag id.", resolve: x => x.Source.Id);

            Field<StringGraphType>("parentId", "Parent tag id.", resolve: x => x.Source.Value.ParentId);

            // Raw stored name, returned unchanged; the "name" field further down returns the
            // display form with placeholders replaced.
            Field(x => x.Value.Name).Name("realName")
                .Description("Tag real name.");
            Field(x => x.Value.Order).Name("order")
                .Description("Tag order index.");
            
            // Declared non-null, so when UrlName is null the tag Name is returned in its place.
            Field<NonNullGraphType<StringGraphType>>("url", "The parameter is temporarily meaningless.",
                resolve: x => x.Source.Value.UrlName ?? x.Source.Value.Name);

            Field(x => x.Value.IconCssClass, nullable: true).Name("iconCssClass").Description("Icon css class name");
            Field(x => x.Value.Color, nullable: true).Name("color").Description("Tag icon color.");
            Field(x => x.Value.IsFavorites, nullable: true).Name("isFavorites")
                .Description("Whether the tag belongs to favorite category.");
            Field(x => x.Value.IsPersonal, nullable: true).Name("isPersonal")
                .Description("Whether the tag belongs to an individual.");
            Field(x => x.Value.OrganizationId, nullable: true).Name("orgId")
                .Description("The organization Id which the tag belongs to.");
            // Paging arguments apply per tag, not to the combined result; limit and offset default
            // to -1, meaning no paging.
            Field<ListGraphType<DocumentInterface>>("documents", "List of documents marked by this tag",
                new QueryArguments(
                    new QueryArgument<StringGraphType>() {Name = "search"},
                    new QueryArgument<StringGraphType>() {Name = "orderby"},
                    new QueryArgument<StringGraphType>() {Name = "lng"},
                    new QueryArgument<StringGraphType>() {Name = "filterbytype"},
                    new QueryArgument<IntGraphType>() {Name = "limit"},
                    new QueryArgument<IntGraphType>() {Name = "offset"},
                    new QueryArgument<BooleanGraphType>() {Name = "disableHideInDocumentPortalFilter"}
                ),
                context =>
                {
                    // Everything read here is captured by the batch function below, which only
                    // runs later when the data loader dispatches.
                    var queryContext = context.GetQueryContext() as QueryContext;
                    var isMobile = queryContext.IsMobileRequest;
                    // Set of document type keys from all licensed plugins; documents of any other
                    // type are never returned.
                    var licensedKnownTypes = queryContext.Services.GetRequiredService<ILicensedPlugins>().SelectMany(m => m.DocumentTypes).Select(t => t.Key).ToHashSet();
                    var session = queryContext.StorageSession;
                    var filterByType = context.GetArgument<string>("filterbytype");
                    var limit = context.GetArgument("limit", -1);
                    var offset = context.GetArgument("offset", -1);
                    var orderby = context.GetArgument<string>("orderby");
                    var lng = context.GetArgument<string>("lng");
                    // Upper-cased once so the title match below is case-insensitive; a missing
                    // argument becomes an empty string, which disables the title filter.
                    var search = (context.GetArgument<string>("search") ?? "").ToUpper();
                    bool disableHideInDocumentPortalFilter = context.GetArgument<bool>("disableHideInDocumentPortalFilter", false);

                    var accessor = queryContext.Services.GetService<IDataLoaderContextAccessor>();
                    // Loaders are stored under this name in the request's loader context, so once
                    // it exists every later tag reuses it, along with the argument values captured
                    // by the call that created it.
                    var loader = accessor.Context.GetOrAddBatchLoader<string, IList<Envelope<Document>>>(
                        "Batch-fecth grouped documents under tags",
                        (inputTagIdList, token) =>
                        {
                            var untagTagId = ServerAsPlugin.UNTAGGED_TAG_ID;
                            var dict = new Dictionary<string, IList<Envelope<Document>>>();
                            // The untagged pseudo-id is split off because it needs an outer join,
                            // while real ids use an inner join on DocumentTag.
                            var commonTagIdList = inputTagIdList.Where(t => t != untagTagId).ToList();

                            // Comma-separated type list with empty entries dropped; for example
                            // "a,,b" gives two types. No value means no type restriction.
                            var docTypes = !string.IsNullOrEmpty(filterByType)
                                ? filterByType.Split(",", StringSplitOptions.RemoveEmptyEntries).ToArray()
                                : Array.Empty<string>();
                            var documentQuery = queryContext.StorageSession.Query<Document>();
                            if (docTypes.Any())
                                documentQuery = documentQuery.Where(d => docTypes.Contains(d.Value.DocumentType));
                            // The type-restricted query is further narrowed by LicenseDocFilter
                            // using the current HTTP context before any tag join is added.
                            documentQuery = LicenseDocFilter.ApplyExtFilter(documentQuery, queryContext.HttpContext);
                            var organizationId = session.CurrentUser.GetOrganizationId();

                            if (inputTagIdList.Contains(untagTagId))
                            {
                                 // Left join with DefaultIfEmpty and then keeping rows where subDT
                                 // is null selects only documents that have no DocumentTag row at
                                 // all.
                                 var documentQuery1 = from document in documentQuery
                                     join dt in queryContext.StorageSession.Query<DocumentTag>()
                                         on document.Id equals dt.Value.DocumentId into dTags
                                     from subDT in dTags.DefaultIfEmpty()
                                     where subDT == null

                                     select document;
                                // A document hidden from the portal is still listed if the caller
                                // disabled that filter, created the document, or is a super user.
                                documentQuery1 = documentQuery1.Where(d => d.IsSoftDeleted != true &&
                                                                           (!isMobile || d.Value.HideOnMobile != true) &&
                                                                           (search == "" || d.Value.Title.ToUpper().Contains(search)) &&
                                                                           licensedKnownTypes.Contains(d.Value.DocumentType) && 
                                                                           (d.Value.HideInDocumentPortal != true || 
                                                                            disableHideInDocumentPortalFilter || 
                                                                            d.CreatedBy.Equals(session.CurrentUser.Key) || 
                                                                            session.CurrentUser.IsSuperUser()
                                                                           )
                                                                          );

                                // Every untagged document is labelled with the untagged id, so it
                                // ends up in its own dictionary entry.
                                IQueryable<DocEnvWrapper> tagDocQuery = from document in documentQuery1

                                    select new DocEnvWrapper()
                                    {
                                        TagId = untagTagId,
                                        Env = document
                                    };
                                OrderAndPaging(tagDocQuery);
                            }

                            if (commonTagIdList.Any())
                            {
                                // Inner join, so a document carrying two of the requested tags
                                // yields one row per tag and appears under both.
                                var documentQuery1 = from document in documentQuery
                                    join dt in queryContext.StorageSession.Query<DocumentTag>()
                                        on document.Id equals dt.Value.DocumentId
                                    where commonTagIdList.Contains(dt.Value.TagId) &&
                                          (!isMobile || document.Value.HideOnMobile != true) &&
                                          (search == "" || document.Value.Title.ToUpper().Contains(search)) &&
                                          licensedKnownTypes.Contains(document.Value.DocumentType) && 
                                          (document.Value.HideInDocumentPortal != true || 
                                           disableHideInDocumentPortalFilter || 
                                           document.CreatedBy.Equals(session.CurrentUser.Key) || 
                                           session.CurrentUser.IsSuperUser()
                                          )
                                    select new {document, dt};

                                IQueryable<DocEnvWrapper> tagDocQuery =  from h in documentQuery1
                                    select new DocEnvWrapper
                                    {
                                        TagId = h.dt.Value.TagId,
                                        Env = h.document,
                                    };

                                OrderAndPaging(tagDocQuery);
                            }

                            // Local function shared by both branches; it closes over dict,
                            // orderby, lng, offset and limit and appends into the same dictionary.
                            void OrderAndPaging(IQueryable<DocEnvWrapper> tagDocQuery)
                            {
                                // Ordering is applied to the combined query before it runs, so
                                // documents within each tag keep this order after grouping.
                                if (!string.IsNullOrWhiteSpace(orderby))
                                    tagDocQuery = PortalQuery.OrderDocuments(lng, orderby, session, tagDocQuery);

                                // The whole matching set is loaded and then grouped in memory;
                                // paging is per group. For example, offset 1 and limit 2 on a tag
                                // with five documents keep its second and third.
                                var result = tagDocQuery.ToList().GroupBy(item => item.TagId).SelectMany(g =>
                                {
                                    IEnumerable<DocEnvWrapper> page = g;
                                    if (offset > -1)
                                        page = page.Skip(offset);
                                    if (limit > -1)
                                        page = page.Take(limit);
                                    return page;
                                }).ToList();

                                foreach (var item in result)
                                {
                                    IList<Envelope<Document>> docList;
                                    // The first item seen for a tag creates its list. Both
                                    // branches may add to the dictionary, but never under the same
                                    // key, because the untagged id is excluded from the common
                                    // list.
                                    if (!dict.TryGetValue(item.TagId, out docList))
                                    {
                                        docList = new List<Envelope<Document>>();
                                        dict[item.TagId] = docList;
                                    }

                                    docList.Add(item.Env);
                                }
                            }

                            // Tags with no matching documents get no entry here.
                            return Task.FromResult<IDictionary<string, IList<Envelope<Document>>>>(dict.ToDictionary(p => p.Key, p => p.Value));
                        });

                    // The loader yields null for a tag absent from the dictionary; this turns it
                    // into an empty list.
                    return loader.LoadAsync(context.Source.Id).Then(revisions => revisions ?? Enumerable.Empty<Envelope<Document>>());
                });


            const string documentCountDescription = "Document count marked by this tag";
            const string documentCountName = "documentCount";
            // Same visibility rules as "documents", except there is no title search and no paging,
            // and only the counts are loaded.
            Field<IntGraphType>(name: documentCountName,
                        description: documentCountDescription,
                        arguments: new QueryArguments(
                            new QueryArgument<StringGraphType>() { Name = "filterbytype" },
                            new QueryArgument<BooleanGraphType>() { Name = "disableHideInDocumentPortalFilter" }
                    ),
                resolve: context =>
                {
                    var queryContext = context.GetQueryContext() as QueryContext;
                    var isMobile = queryContext.IsMobileRequest;
                    var licensedKnownTypes = queryContext.Services.GetRequiredService<ILicensedPlugins>().SelectMany(m => m.DocumentTypes).Select(t => t.Key).ToHashSet();
                    var session = queryContext.StorageSession;
                    var filterByType = context.GetArgument<string>("filterbytype");
                    bool disableHideInDocumentPortalFilter = context.GetArgument<bool>("disableHideInDocumentPortalFilter", false);
                    var accessor = queryContext.Services.GetService<IDataLoaderContextAccessor>();
                    // Separate loader name from the documents loader, so counts and lists are
                    // batched independently within one request.
                    var loader = accessor.Context.GetOrAddBatchLoader<string, int>(
                    "Batch-fetch document counts under tags",
                    (inputTagIdList, token) =>
                    {
                        var untagTagId = ServerAsPlugin.UNTAGGED_TAG_ID;
                        var dict = new Dictionary<string, int>();
                        var commonTagIdList = inputTagIdList.Where(t => t != untagTagId).ToList();

                        var docTypes = !string.IsNullOrEmpty(filterByType)
                            ? filterByType.Split(",", StringSplitOptions.RemoveEmptyEntries).ToArray()
                            : Array.Empty<string>();
                        // Built the same way as the documents query: an optional type filter, then
                        // the LicenseDocFilter narrowing.
                        var documentQuery = queryContext.StorageSession.Query<Document>();
                        if (docTypes.Any())
                            documentQuery = documentQuery.Where(d => docTypes.Contains(d.Value.DocumentType));

                        documentQuery = LicenseDocFilter.ApplyExtFilter(documentQuery, queryContext.HttpContext);

                        if (commonTagIdList.Any())
                        {
                             // Grouping by tag id and counting is part of the query, so only one
                             // (TagId, Count) pair per tag comes back.
                             var result = (from document in documentQuery
                                join dt in queryContext.StorageSession.Query<DocumentTag>()
                                    on document.Id equals dt.Value.DocumentId
                                where commonTagIdList.Contains(dt.Value.TagId)
                                      && (!isMobile || document.Value.HideOnMobile != true)
                                      && licensedKnownTypes.Contains(document.Value.DocumentType)
									  && (document.Value.HideInDocumentPortal != true || 
									       disableHideInDocumentPortalFilter || 
										   document.CreatedBy.Equals(session.CurrentUser.Key) || 
										   session.CurrentUser.IsSuperUser()) 
                                select new
                                {
                                    dt.Value.TagId,
                                })
                                .GroupBy(it => it.TagId)
                                .Select(g => new
                                {
                                    TagId = g.Key,
                                    Count = g.Count()
                                }).ToList();
                            // dict.Add cannot hit a duplicate here because grouping makes each tag
                            // id unique in the result.
                            foreach (var t in result)
                            {
                                dict.Add(t.TagId, t.Count);
                            }
                        }

                        if (inputTagIdList.Contains(untagTagId))
                        {
                            // Same left-join test as in "documents": a document counts only if it
                            // has no DocumentTag row and is not soft-deleted.
                            var count = (from document in documentQuery
                                join dt in queryContext.StorageSession.Query<DocumentTag>()
                                    on document.Id equals dt.Value.DocumentId into dTags
                                from subDT in dTags.DefaultIfEmpty()
                                where subDT == null
                                && document.IsSoftDeleted != true
                                && (!isMobile || document.Value.HideOnMobile != true)
                                && licensedKnownTypes.Contains(document.Value.DocumentType)
                                && (document.Value.HideInDocumentPortal != true ||
                                    disableHideInDocumentPortalFilter ||
                                    document.CreatedBy.Equals(session.CurrentUser.Key) ||
                                    session.CurrentUser.IsSuperUser())
                                select document.Version).Count();
                            // Added after the common tags; this cannot collide with them because
                            // the untagged id was filtered out of commonTagIdList.
                            dict.Add(untagTagId, count);
                        }

                        // Tags without matching documents have no entry in this dictionary.
                        return Task.FromResult<IDictionary<string, int>>(dict);
                    });

                    return loader.LoadAsync(context.Source.Id);
                });

            // Resolves a placeholder of the form #{languageresources["key"]} in the stored name to
            // a translation for the current culture.
            Field<StringGraphType>("name", "Tag dispaly name", resolve: context =>
            {
                var tagName = context.Source.Value.Name;
                // Names without the placeholder marker are returned as stored, with no
                // configuration or storage lookup.
                if (!tagName.Contains("#{languageresources["))
                {
                    return tagName;
                }
                try
                {
                    // Skips the '[' and the opening quote. For #{languageresources["Home"]}, '['
                    // is at index 19, so the key starts at 21.
                    var searchKeyInit = tagName.IndexOf("[") + 2;
                    // Length up to just before the closing quote: ']' is at 26, so the length is
                    // 26 - 1 - 21 = 4, giving the key "Home".
                    var searchKeyEnd = tagName.IndexOf("]") - 1 - searchKeyInit;
                    var key = tagName.Substring(searchKeyInit, searchKeyEnd);
                    // Fallback text with the marker prefix and suffix stripped; for the example
                    // above it is "Home". It is returned when no translation is found.
                    var searchWord = tagName.Replace("#{languageresources[\"", "").Replace("\"]}", "");

                    var queryContext = context.GetQueryContext() as QueryContext;
                    // Culture name such as "en-US", matched case-insensitively against the
                    // language list names below.
                    var cultureName = CultureInfo.CurrentCulture.ToString();
                    var _config = queryContext.Services.GetService<IConfigurationService>();
                    // Configured id of the document whose attachment holds the language resources;
                    // when it is empty, no lookup is made.
                    var defaultLanguagesDocument = _config["portal:portal:defaultLanguageResource"];
                    var session = queryContext.StorageSession;

                    if (string.IsNullOrEmpty(defaultLanguagesDocument))
                    {
                        return searchWord;
                    }
                    else
                    {
                        // A configured id that points to no document also falls back to the
                        // stripped text.
                        var _document = session.Fetch<Document>(defaultLanguagesDocument);
                        if (_document == null) return searchWord;
                        var langResAtt = session.GetAttachmentContentById<Document, Belrovan.SharedResources.Plugin.LanguageResource>(_document.AttachmentId);
                        // Null-conditional chain: a missing culture entry, value list or key
                        // yields null instead of throwing, which keeps the fallback.
                        var words = langResAtt.languagesList.Where(item => string.Equals(item.Name, cultureName, StringComparison.OrdinalIgnoreCase))?.FirstOrDefault()?.Values?.Where(item => item.Key == key)?.FirstOrDefault()?.Value;
                        if (!string.IsNullOrWhiteSpace(words))
                        {
                            // Only the exact placeholder is replaced, so any text around it in the
                            // stored name is kept alongside the translation.
                            searchWord = tagName.Replace($"#{{languageresources[\"{key}\"]}}", words);
                        }
                        return searchWord;
                    }
                }
                catch (Exception e)
                {
                    // Any failure, such as a malformed placeholder making Substring throw, is
                    // reported as a GraphQL execution error and the field resolves to null.
                    context.Errors.Add(new ExecutionError(e.Message));
                    return null;
                }
            });
        }
    }


}
