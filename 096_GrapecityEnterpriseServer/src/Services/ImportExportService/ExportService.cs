/*
 * Builds export contexts from requested type-to-id sets and writes an export archive from such a
 * context. CreateContext and CreateContext2Async put the request into a dictionary and widen it
 * through each resource service's associate types, which may add ids to other types or document
 * ids under "$$documents". That key is then taken out for document filling and the rest stays as
 * Sets. ExportContextToStream opens a local-admin session, and ExportCore writes a zip holding a
 * JSON manifest, document sources, setting streams and document resources, then adds audit logs.
 * Export failures go into a list kept by the instance, and GetLastError reads from it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.IO.Compression;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Grapecity.Enterprise.Server.Plugins;
using Grapecity.Enterprise.Server.Services.AuditLogService;
using Grapecity.Enterprise.Server.Storage;
using GrapeCity.Enterprise.Storage.Facade;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;

namespace Grapecity.Enterprise.Server.Services.ImportExportService;

/// <summary>
/// 文件导出服务，实现导出所需的所有方法
/// </summary>
public partial class ExportService : IExportService
{
    private readonly ResourceLocator _resourceLocator;
    private readonly IStorageSessionFactory _sessionFactory;
    /// <summary>
    /// Gathers every ExportException raised by ExportCore over the instance's lifetime, whether it
    /// was thrown or not; the methods here only append to it, and GetLastError returns its last
    /// item.
    /// </summary>
    private readonly List<ExportException> _exportExceptions;

    /// <summary>
    /// 构造函数
    /// </summary>
    public ExportService(ResourceLocator locator, IStorageSessionFactory sessionFactory)
    {
        _resourceLocator = locator;
        _sessionFactory = sessionFactory;
        _exportExceptions = new List<ExportException>();
    }

    /// <summary>
    /// 根据传入参数生成文件导出上下文对象
    /// </summary>
    public ExportContext CreateContext(ExportItemModel[] items)
    {
        // ToDictionary throws ArgumentException when two items share a Type, so each type may
        // appear only once in the request.
        Dictionary<string, string[]> sets = items.ToDictionary(p => p.Type, p => p.Items);

        using IStorageSession session = _sessionFactory.OpenSession(Users.LocalAdmin);
        IServiceProvider serviceProvider = session.Services;

        // Expands the map in place through associate types, which can add new keys, including
        // "$$documents", or extend existing id arrays before the context is built.
        CheckAssociations(session, serviceProvider, ref sets);

        ExportContext context = new ExportContext();

        // "$$documents" is removed so that Sets holds only resource types; its ids go to
        // FillDocuments, which fills the context through ref.
        if (sets.Remove("$$documents", out string[] ids))
        {
            FillDocuments(session, ids, ref context);
        }
        context.Sets = sets;

        return context;
    }

    /// <summary>
    /// 根据传入参数(异步)生成文件导出上下文对象
    /// </summary>
    public async Task<ExportContext2> CreateContext2Async(ExportItemModel[] items)
    {
        Dictionary<string, string[]> sets = items.ToDictionary(p => p.Type, p => p.Items);
        using IStorageSession session = _sessionFactory.OpenSession(Users.LocalAdmin);
        IServiceProvider        serviceProvider = session.Services;
        // Unlike the synchronous path, this works on copies and returns a new dictionary, so the
        // caller's map is left unchanged.
        sets = await CheckAssociationsAsync(session, serviceProvider, sets);
        // A request with no "$$documents" entry, including one where no association added it, gets
        // an empty ExportContext2.
        ExportContext2 ctx = sets.Remove("$$documents", out string[] ids)
            ? CreateExportContext2(session, ids)
            : new ExportContext2();
        ctx.Sets = sets;
        return ctx;
    }

    /// <summary>
    /// 根据传入的导出上下文对象导出文件到流中
    /// </summary>
    public async Task ExportContextToStream(ExportContext context, Stream stream, bool throwError = true)
    {
        using IStorageSession session = _sessionFactory.OpenSession(Users.LocalAdmin);
        // The await sits inside the using scope, so the session is disposed only after the whole
        // archive and audit log are written.
        await ExportCore(session, session.Services, context, stream, throwError);
    }

    /// <summary>
    /// 获取当前导出任务中最新的一个异常信息
    /// </summary>
    public ExportException GetLastError()
    {
        // Returns null when no export failure has been recorded yet.
        return _exportExceptions.LastOrDefault();
    }

    private async Task ExportCore(IStorageSession session, IServiceProvider serviceProvider, ExportContext context,
        Stream stream, bool throwError)
    {
        // Null Refs or Docs become empty lists so that the manifest and the loops below still run;
        // Sets is null-checked separately.
        var refs       = context.Refs ?? new List<Reference>();
        var docs       = context.Docs ?? new List<Envelope<Document>>();
        var sets      = context.Sets;
        var plugins   = context.Plugins;
        var logger    = context.Logger;
        var token     = context.Token;
        var auditLogData     = context.AuditLogData;
        var auditLogService   = context.AuditLogService;

        var settings = new List<Setting>();
        // For each requested type with a registered service, that service is initialized first and
        // then asked for its resources; unknown types and null results add nothing to settings.
        if (sets != null && sets.Count > 0)
        {
            foreach (KeyValuePair<string, string[]> kv in sets)
            {
                ResourceService service = _resourceLocator.GetResourceService(kv.Key);
                if (service != null)
                {
                    await service.InitExportResource(session, serviceProvider, CancellationToken.None);
                    var list = service.GetResources(session, serviceProvider, kv.Value);
                    if (list != null)
                        settings.AddRange(list);
                }
            }
        }

        // The ZipArchive constructor is called without leaveOpen, so disposing the archive also
        // closes the caller's stream. In Create mode only one entry stream may be open at a time,
        // which is why each entry below is disposed before the next CreateEntry.
        using (ZipArchive archive = new ZipArchive(stream, ZipArchiveMode.Create))
        {
            //插入引用清单
            ZipArchiveEntry manifest = archive.CreateEntry("export.manifest");
            // Filled from the converter after the manifest is serialized, and read later by
            // document id to find the resource belonging to each document.
            Dictionary<string, (string Module, string Id, string Type)> resources;
            using (StreamWriter writer = new StreamWriter(manifest.Open()))
            using (JsonTextWriter json = new JsonTextWriter(writer))
            {
                // Null values are left out of the manifest JSON, and the given contract resolver
                // decides how list members are written.
                var serializer = JsonSerializer.Create(new JsonSerializerSettings
                {
                    ContractResolver = new RemoveEmptyListContractResolver(),
                    NullValueHandling = NullValueHandling.Ignore
                });
                var converter = new DocumentConverter(session, serviceProvider);
                // The manifest is the first entry in the archive, written before any document
                // source or setting stream.
                serializer.Serialize(json, new Manifest
                {
                    Refs = refs,
                    Docs = converter.Convert(docs, true).ToList(),
                    Sets = settings
                });
                // Flushes the JSON into the entry stream before the writers are disposed and the
                // next entry is created.
                json.Flush();
                // Read only after Convert's output has been fully enumerated by ToList during
                // serialization.
                resources = converter.ResourceUrls;
            }


            // Only documents whose plugin reports success are listed here, and only these get
            // resource entries later.
            List<string> exportSucceedDocIds = new List<string>();
            //插入文档源文件
            foreach (Envelope<Document> doc in docs)
            {
                // IsSystemReserved is compared with true, so null counts as not reserved; reserved
                // documents still appear in the manifest and in the audit log.
                if (doc.Value.IsSystemReserved != true)
                {
                    // Uses the first plugin that has a DocumentTypes key matching the document
                    // type, ignoring case. A document with no matching plugin gets no entry and no
                    // recorded error.
                    var plugin = plugins.FirstOrDefault(x => x.DocumentTypes.Any(y => string.Equals(y.Key, doc.Value.DocumentType, StringComparison.OrdinalIgnoreCase)));
                    if (plugin != null)
                    {
                        // Names the entry by id plus the extension without its leading dot, or by
                        // id plus the document type when FileExt is null; for example id "a1" with
                        // ".rdlx" gives "a1.rdlx", and with no extension and type "report" gives
                        // "a1.report".
                        ZipArchiveEntry entry = archive.CreateEntry(doc.Id + "." + (doc.Value.FileExt?.TrimStart('.') ?? doc.Value.DocumentType));
                        Stream writeStream = entry.Open();
                        try
                        {
                            // The context's cancellation token is passed to the plugin, while
                            // resource initialization above uses CancellationToken.None.
                            var result = await plugin.ExportDocument(session, serviceProvider, writeStream, doc, token);
                            if (result.Success)
                            {
                                exportSucceedDocIds.Add(doc.Id);
                                logger?.LogInformation("Export document {@Document} successfully", doc);
                            }
                            else
                            {
                                // Error.Context becomes the inner exception only when it is an
                                // Exception; any other value is dropped.
                                Exception innerException = result.Error.Context as Exception;
                                if (innerException != null)
                                    logger?.LogError(innerException, "Export document {@Document} failed", doc);
                                else
                                    logger?.LogError("Export document {@Document} failed", doc);
                                var error = new ExportException(result.Error.ErrorText, innerException)
                                {
                                    Id = doc.Id, Type = doc.Value.DocumentType, Name = doc.Value.Title, IsDocument = true
                                };
                                // The error is recorded before it is thrown. With throwError false
                                // the loop moves on to the next document. When the error is thrown
                                // it leaves the archive scope with the entries written so far, and
                                // no audit log is added.
                                _exportExceptions.Add(error);
                                if (throwError)
                                    throw error;
                            }
                        }
                        finally
                        {
                            // Disposes the entry stream even when the plugin throws, so the
                            // archive is not left with an open entry.
                            if (writeStream != null)
                                writeStream.Dispose();
                        }
                    }
                }
            }


            //插入sets定义的源文件
            foreach (Setting set in settings)
            {
                // Settings that do not need a stream are carried only by the manifest and get no
                // entry of their own.
                if (set.NeedStream)
                {
                    ResourceService service = _resourceLocator.GetResourceService(set.Type);
                    // Names the entry by setting id plus setting type; for example id "s1" with
                    // type "sys-conf-ui" gives "s1.sys-conf-ui".
                    ZipArchiveEntry entry = archive.CreateEntry(set.Id + "." + set.Type);
                    Stream writeStream = entry.Open();
                    try
                    {
                        var result = await service.ExportSetting(session, serviceProvider, writeStream, set, token);
                        if (result.Success)
                        {
                            logger?.LogInformation("Export setting {@Setting} successfully", set);
                        }
                        else
                        {
                            Exception innerException = result.Error.Context as Exception;
                            if (innerException != null)
                                logger?.LogError(innerException, "Export setting {@Setting} failed", set);
                            else
                                logger?.LogError("Export setting {@Setting} failed", set);
                            var error = new ExportException(result.Error.ErrorText, innerException)
                            {
                                Id = set.Id, Type = set.Type, Name = set.Name, IsDocument = false
                            };
                            // As with documents, the error is stored before it is thrown, and with
                            // throwError false the remaining settings are still exported.
                            _exportExceptions.Add(error);
                            if (throwError)
                                throw error;
                        }
                    }
                    finally
                    {
                        if (writeStream != null)
                            writeStream.Dispose();
                    }
                }
            }

            //插入文档资源
            var resourceService = serviceProvider.GetRequiredService<IResourceService>();

            // Iterates only successfully exported documents, so a document whose plugin failed, or
            // that had none, gets no resource entry.
            foreach (string docId in exportSucceedDocIds)
            {
                if (resources.TryGetValue(docId, out var resource))
                {
                    ResourceViewModel res = resourceService.GetResource(resource.Id);
                    // Writes the resource only when the resource service still finds it and its
                    // Module matches the manifest entry's module, ignoring case.
                    if (res != null && res.Module.Equals(resource.Module, StringComparison.OrdinalIgnoreCase))
                    {
                        // The entry path is built from the local resource type folder and the
                        // resource's type and module, not from the document id.
                        ZipArchiveEntry entry = archive.CreateEntry($"$$Resource/{ResourceType.Local}/{resource.Type}.{resource.Module}");
                        Stream writeStream = entry.Open();
                        try
                        {
                            // Writes the whole resource byte array; the context token can cancel
                            // the write.
                            await writeStream.WriteAsync(res.Data, token);
                        }
                        finally
                        {
                            if (writeStream != null)
                                writeStream.Dispose();
                        }
                    }
                }
            }
        }
            
        // Runs after the archive has been disposed and only when both audit data and the audit
        // service are present. It logs every document in docs and every remaining setting, whether
        // or not an entry was written for it.
        if (auditLogData != null && auditLogService != null)
            AddAuditLog(session, auditLogService, docs, settings, auditLogData);
    }

    /// <summary>
    /// Adds one audit entry per document and then one per setting, using the request details
    /// carried in auditLogData.
    /// </summary>
    private void AddAuditLog(IStorageSession session, IAuditLogService auditLogService, List<Envelope<Document>> docs, List<Setting> settings, AuditLogData auditLogData)
    {
        //添加文档导出日志
        foreach (Envelope<Document> document in docs)
        {
            // The document version is passed as text; settings below pass null because they carry
            // no version.
            AuditLogImpl.AddDocumentAuditLog(session, auditLogService, auditLogData.UserInfo, auditLogData.RequestID,
                "Document Export", auditLogData.RequestDevice, auditLogData.RequestSource, document.Id,
                document.Value.Title, document.Value.DocumentType, document.Version.ToString(),
                auditLogData.ClientIP, auditLogData.ServerIP, null, "Document exported successfully");
        }
        //过滤系统级配置的审计日志
        settings.RemoveAll(setting => setting.Type == "sys-cat" && setting.Name.StartsWith("$"));
        //添加系统设置导出日志
        foreach (Setting setting in settings)
        {
            // By this point settings of type "sys-cat" whose name starts with "$" have been
            // removed from ExportCore's own list. A "sys-conf-ui" setting is logged under the
            // title "System" rather than its name.
            AuditLogImpl.AddDocumentAuditLog(session, auditLogService, auditLogData.UserInfo, auditLogData.RequestID,
                "System Settings Export", auditLogData.RequestDevice, auditLogData.RequestSource, setting.Id,
                setting.Type.Equals("sys-conf-ui") ? "System" : setting.Name, setting.Type, null,
                auditLogData.ClientIP, auditLogData.ServerIP, null, "System setting exported successfully");
        }
    }

    /// <summary>
    /// Visits services in the locator's order and expands only types already requested that declare
    /// associate types. A type added by an earlier service is picked up here only if its service
    /// comes later in that order.
    /// </summary>
    private void CheckAssociations(IStorageSession session, IServiceProvider service, ref Dictionary<string, string[]> exportConfigs)
    {
        foreach (ResourceService resource in _resourceLocator.GetResourceServices())
        {
            if (exportConfigs.ContainsKey(resource.Type) && resource.AssociateTypes != null && resource.AssociateTypes.Length > 0)
            {
                // Initializes the service synchronously by blocking on its task before its
                // resources are queried.
                resource.InitExportResource(session, service, CancellationToken.None).GetAwaiter().GetResult();
                CheckResourceAssociation(session, service, resource, ref exportConfigs);
            }
        }
    }

    private async Task<Dictionary<string, string[]>> CheckAssociationsAsync(IStorageSession session, IServiceProvider service, Dictionary<string, string[]> exportConfigs)
    {
        // Copies the dictionary so that the caller's map is not changed; the id arrays themselves
        // are shared until they are replaced.
        var rst = new Dictionary<string, string[]>(exportConfigs);
        foreach (ResourceService resource in _resourceLocator.GetResourceServices())
        {
            if (rst.ContainsKey(resource.Type) && resource.AssociateTypes is { Length: > 0 })
            {
                await resource.InitExportResource(session, service, CancellationToken.None);
                rst = await CheckResourceAssociationAsync(session, service, resource, rst);
            }
        }

        return rst;
    }
        
    /// <summary>
    /// For each associate type, either merges document ids referenced by this service's first
    /// resource into "$$documents", or lets the associated service choose ids to add from this
    /// service's resources. It then recurses into that service's own associate types.
    /// </summary>
    private void CheckResourceAssociation(IStorageSession session, IServiceProvider service, ResourceService resource, ref Dictionary<string, string[]> exportConfigs)
    {
        var associations = resource.AssociateTypes;
        foreach (string type in associations)
        {
            if (type == "$$documents")
            {
                // Only the first resource is used; when the service's type has no requested ids,
                // an empty array is passed in its place.
                var setting = resource.GetResources(session, service, exportConfigs.TryGetValue(resource.Type, out string[] cfgs) ? cfgs : new string[0]).FirstOrDefault();
                if (setting != null)
                {
                    string[] documentIds = resource.GetRefDocuments(session, service, setting, true);
                    if (documentIds != null)
                    {
                        if (!exportConfigs.TryGetValue(type, out string[] ids))
                            ids = new string[0];
                        // Merges and de-duplicates the ids; for example, existing ["a","b"] plus
                        // ["b","c"] gives ["a","b","c"].
                        exportConfigs[type] = ids.Concat(documentIds).Distinct().ToArray();
                    }
                }
            }
            else
            {
                ResourceService resService = _resourceLocator.GetResourceService(type);
                if (resService != null)
                {
                    var sets = resource.GetResources(session, service, exportConfigs.TryGetValue(resource.Type, out string[] cfgs) ? cfgs : new string[0]);
                    if (sets != null)
                    {
                        resService.InitExportResource(session, service, CancellationToken.None).GetAwaiter().GetResult();
                        // Ids are added only when the associated service returns true, and its out
                        // array supplies them.
                        if (resService.NeedGetAssociateResource(session, service, sets, out string[] assocIds))
                        {
                            if (!exportConfigs.TryGetValue(type, out string[] ids))
                                ids = new string[0];
                            exportConfigs[type] = ids.Concat(assocIds).Distinct().ToArray();
                        }
                    }
                    // The recursion runs even when this service had no resources or added no ids,
                    // as long as the associated service declares associate types.
                    if (resService.AssociateTypes != null && resService.AssociateTypes.Length > 0)
                        CheckResourceAssociation(session, service, resService, ref exportConfigs);
                }
            }
        }
    }

    /// <summary>
    /// Same walk as CheckResourceAssociation, but each level works on its own copy and the result
    /// of a nested call replaces that copy. Initialization of the associated service still blocks
    /// synchronously.
    /// </summary>
    private async Task<Dictionary<string, string[]>> CheckResourceAssociationAsync(IStorageSession session, IServiceProvider service, ResourceService resource, Dictionary<string, string[]> exportConfigs)
    {
        var res = new Dictionary<string, string[]>(exportConfigs);
        foreach (string type in resource.AssociateTypes)
        {
            if (type == "$$documents")
            {
                var setting = resource.GetResources(session, service, res.TryGetValue(resource.Type, out string[] cfgs) ? cfgs : new string[0]).FirstOrDefault();
                if (setting != null)
                {
                    string[] documentIds = resource.GetRefDocuments(session, service, setting, true);
                    if (documentIds != null)
                    {
                        if (!res.TryGetValue(type, out string[] ids))
                            ids = new string[0];
                        res[type] = ids.Concat(documentIds).Distinct().ToArray();
                    }
                }
            }
            else
            {
                ResourceService resService = _resourceLocator.GetResourceService(type);
                if (resService != null)
                {
                    var sets = resource.GetResources(session, service, res.TryGetValue(resource.Type, out string[] cfgs) ? cfgs : new string[0]);
                    if (sets != null)
                    {
                        resService.InitExportResource(session, service, CancellationToken.None).GetAwaiter().GetResult();
                        if (resService.NeedGetAssociateResource(session, service, sets, out string[] assocIds))
                        {
                            if (!res.TryGetValue(type, out string[] ids))
                                ids = new string[0];
                            res[type] = ids.Concat(assocIds).Distinct().ToArray();
                        }
                    }
                    if (resService.AssociateTypes is { Length: > 0 })
                    {
                        var result = await CheckResourceAssociationAsync(session, service, resService, res);
                        res = result;
                    }
                }
            }
        }

        return res;
    }

    /// <summary>
    /// Builds reference trees over a lookup keyed by document id, where each element pairs a master
    /// document with a target document. It returns the root references together with every document
    /// that got a node.
    /// </summary>
    private (List<Reference>, List<Envelope<Document>>) GenerateReferenceTrees(ILookup<string, Tuple<Envelope<Document>, Envelope<Document>>> lookup, string[] documentIds)
    {
        var refMap = new Dictionary<string, Reference>();
        var docs = new List<Envelope<Document>>();
        var stack = new Stack<Reference>();

        // Depth-first step: the stack holds the current path from the root, which is how revisits
        // are told apart from cycles.
        void GenerateReference(Reference node)
        {
            stack.Push(node);

            foreach ((Envelope<Document> master, Envelope<Document> targetEnvelope) in lookup[node.Id])
            {
                Envelope<Document> envelope = targetEnvelope;
                // Null targets, and targets that are not keys in the lookup, get no node and are
                // not added to docs.
                if (envelope != null && lookup.Contains(envelope.Id))
                {
                    // refMap gives each id a single Reference node and a single docs entry, even
                    // when the id is reached from several parents.
                    if (!refMap.TryGetValue(envelope.Id, out Reference refNode))
                    {
                        refNode = new Reference {Id = envelope.Id};
                        refMap.Add(envelope.Id, refNode);
                        docs.Add(envelope);
                        GenerateReference(refNode);
                    }

                    // A newly created node has already been popped by its own recursion, so it
                    // goes to the else branch. Only a target that is still on the current path
                    // counts as a cycle.
                    if (stack.Contains(refNode))
                    {
                        // Peek is the current node: if the target is that node, the document
                        // references itself. Otherwise the target is an ancestor and gets the
                        // current node's id as a reverse reference.
                        Reference refParent = stack.Peek();
                        if (refParent == refNode)
                        {
                            refParent.SelfReferenced = true;
                        }
                        else
                        {
                            refNode.ReverseReferenced.Add(refParent.Id);
                        }
                    }
                    else
                    {
                        // A target reached off the current path is marked as referenced and added
                        // once to the current node's References.
                        refNode.BeReferenced = true;
                        if (!node.References.Any(p => p.Id == refNode.Id))
                            node.References.Add(refNode);
                    }
                }
            }

            stack.Pop();
        }

        var references = new List<Reference>();

        foreach (string docId in documentIds)
        {
            if (lookup.Contains(docId))
            {
                if (!refMap.TryGetValue(docId, out Reference refNode))
                {
                    refNode = new Reference {Id = docId};
                    refMap.Add(docId, refNode);
                    // A root's document is the master of its first pair; Contains has already
                    // guaranteed the group is not empty.
                    docs.Add(lookup[docId].First().Item1);
                    GenerateReference(refNode);
                }
                // A requested id that appears twice adds the same node twice; a node first reached
                // as a target is reused here.
                references.Add(refNode);
            }
        }

        // For example, with requests [A, B] where A targets B and B targets A, A gets B as a
        // child, B gets "B" added to A's ReverseReferenced, B is marked referenced, and only A
        // stays as a root.
        RemoveBeReferencedNodes(ref references);

        return (references, docs);
    }

    /// <summary>
    /// Mutates the given list, keeping only nodes that were never reached as another node's
    /// reference.
    /// </summary>
    internal static void RemoveBeReferencedNodes(ref List<Reference> references)
    {
        references.RemoveAll(r => r.BeReferenced);
    }
}
