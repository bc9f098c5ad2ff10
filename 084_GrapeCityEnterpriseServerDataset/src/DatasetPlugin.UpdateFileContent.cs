/*
 * Adjusts documents as they are imported into the server, then finishes them once they are stored.
 * UpdateFileContent picks its handling by file extension. It repoints references to data source or
 * dataset documents whose ids do not exist here at a document with the same title. For file-based
 * data sources it stores the file or the embedded data, extracts its data under a fresh table
 * prefix, rewrites the connection string, and returns a new rewound stream. OnUploaded then runs
 * for each stored document: it patches multi-tenant and user-context flags, records the analysis
 * model type, and hands cached datasets and workbook models to task managers for building.
 * SplitConnectionString and AllIndexesOf split a connection string on semicolons that lie outside
 * quoted values.
 */
using Grapecity.Enterprise.Server.Plugins;
using System.IO;
using GrapeCity.Enterprise.Storage.Facade;
using Microsoft.AspNetCore.Mvc.Filters;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using Microsoft.AspNetCore.Http;
using System.Text;
using GrapeCity.Enterprise.Analysis.Modeling.Abstractions;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading.Tasks;
using GrapeCity.Enterprise.Data.DatasetManager;
using GrapeCity.Enterprise.Data.Abstraction;
using GrapeCity.Enterprise.Data.DataSource.ProviderManager;
using GrapeCity.Enterprise.Data.DataSource.Common.AdoBase;
using Grapecity.Enterprise.Server.Dataset.Tasks;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Grapecity.Enterprise.Server.Dataset.Utils;
using Microsoft.Extensions.Logging;
using static System.Net.WebRequestMethods;
using GrapeCity.Enterprise.Storage.Extension;

namespace Grapecity.Enterprise.Server.Dataset;
public partial class DatasetPlugin : ServerPlugin
{
    /// <summary>
    /// 数据可视化 前后端以文件存储方式通讯的插件接口定义
    /// </summary>
    /// <param name="session"></param>
    /// <param name="stream"></param>
    /// <param name="fileExtension"></param>
    /// <param name="extraData"></param>
    /// <returns></returns>
    public override Stream UpdateFileContent(IStorageSession session, Stream stream, string fileExtension, object extraData = null)
    {
        // Semantic model files are loaded by their own model class and returned from there,
        // skipping all the JSON handling below.
        if (fileExtension.TrimStart('.') == "smdsc")
        {
            return HandleSmartdsDatasource(session, stream); 
        }
        string fileContent = string.Empty;
        // Disposing the reader also closes the incoming stream; the text read here is what the
        // rest of the method edits and writes out.
        using (var reader = new StreamReader(stream))
        {
            fileContent = reader.ReadToEnd();
        }
        var fileContentJson = JObject.Parse(fileContent);
        if (fileContentJson == null) return stream;
        
        //更改数据模型和数据集的 DataSource 属性
        if (fileExtension.TrimStart('.') == ANALYSIS_DATA_MODEL_DOC_EXT)
        {
            // The local function replaces the old id in fileContent, the text written out at the
            // end, not in the parsed object.
            ConfigureModelx(session, fileContentJson);
        }
        # region 更改数据集的 DataSource 属性

        if (fileExtension.TrimStart('.') == DATASET_DOC_EXT ||
            fileExtension.TrimStart('.') == CACHED_DATASET_DOC_EXT)
        {
            // Each entry names a referenced data source by Id and Name; entries whose Id already
            // belongs to a data source document here are left alone.
            var dataSources = fileContentJson["Query"]?["DataSources"];
            foreach (var dataSourceProperty in dataSources)
            {
                string refDocumentName = dataSourceProperty.Value<string>("Name");
                string refDocumentId = dataSourceProperty.Value<string>("Id");
                var someProvider = session.Query<Server.Storage.Document>().Where(d => d.Id == refDocumentId && d.Value.DocumentType == "dsc").FirstOrDefault();
                if (someProvider != null)
                {
                    continue;
                }
                // Otherwise the code looks up a data source document whose title equals the
                // entry's Name, ignoring case; with several matches, the first one returned is
                // taken.
                var refProvider = session.Query<Server.Storage.Document>().Where(d => d.Value.Title.ToUpper() == refDocumentName.ToUpper() && d.Value.DocumentType == "dsc").FirstOrDefault();
                if (refProvider != null)
                {
                    string targetId = refProvider.Id;
                    // The swap is a plain text replace over the whole document, so every
                    // occurrence of the old id changes, not just the one in this entry; if no
                    // title matches, the old id stays.
                    fileContent = fileContent.Replace(refDocumentId, targetId);
                }
            }
        }
        # endregion

        // 处理文件类数据源：保存附件或内嵌数据，将 ConnectionString 中的 URI 指向已上传的附件并抽取数据
        else if (fileExtension.TrimStart('.') == "dsc" &&
            FileDatasourceTypes.Contains(fileContentJson.GetValue("Provider").ToString()))
        {
            // A data source posted with its file carries it as base64 in DataSourceFileAttachment;
            // without it, only connection strings holding embedded data are rewritten, and other
            // file data sources pass through unchanged.
            JToken tokenAttachment = fileContentJson["DataSourceFileAttachment"];
            var connectionString = fileContentJson["ConnectionString"].ToString();
            if (tokenAttachment != null)
            {
                Envelope<DataSourceFile> source = null;
                try
                {
                    using (var attachStream = new MemoryStream(Convert.FromBase64String(tokenAttachment.ToString())))
                    {
                        // A Guid in N format is 32 hex digits; dropping the first 8 leaves 24,
                        // used both as the extraction id and, with V0 appended, as the stored
                        // TablePrefix.
                        var tablePrefix = Guid.NewGuid().ToString("N").Substring(8);
                        var attachmentId = session.UploadAttachment<DataSourceFile>(attachStream);
                        // The attachment becomes a DataSourceFile document, and its id is what the
                        // rewritten URI points at.
                        source = session.Add<DataSourceFile>(new DataSourceFile { FileName = fileContentJson["FileName"].ToString() }, attachmentId);
                        // The stream is rewound in case the upload moved its position, then its
                        // bytes are copied into a separate stream kept in FileContentDict under
                        // the new document's id until the finally block removes it.
                        attachStream.Position = 0;
                        var fileStream = new MemoryStream();
                        attachStream.CopyTo(fileStream);
                        fileStream.Seek(0, SeekOrigin.Begin);
                        DataSourceFileHelper.FileContentDict.TryAdd(source.Id, fileStream);

                        StringBuilder dataSourceFilesss = new StringBuilder();
                        string tablePrefixStr = string.Empty;

                        // Pieces without '=' (such as the empty piece after a trailing ';') are
                        // skipped; when a value itself holds '=', everything after the first '='
                        // is kept, so 'Filter=a=b' gives key Filter and value 'a=b'.
                        foreach (var s in connectionString.Split(';'))
                        {
                            string[] tmpArray = s.Split('=');
                            var key = string.Empty;
                            var value = string.Empty;
                            if (tmpArray.Count() < 2)
                            {
                                continue;
                            }
                            else if (tmpArray.Count() == 2)
                            {
                                key = tmpArray[0];
                                value = tmpArray[1];
                            }
                            else
                            {
                                key = tmpArray[0];
                                value = s.Substring(key.Length + 1);
                            }

                            // TablePrefix is kept out of the extraction string and put in front of
                            // the stored one afterwards; if the original has no TablePrefix, none
                            // is added.
                            if (key == "TablePrefix")
                            {
                                tablePrefixStr = $"{key}={tablePrefix}V0;";
                            }
                            else if (key == "URI")
                            {
                                // URI is replaced by a quoted reference to the uploaded
                                // DataSourceFile document, whatever path it held before.
                                dataSourceFilesss.Append($"{key}=\"DataSourceFileId/{source.Id}\";");
                            }
                            else if (key == "ColumnDelimiter")
                            {
                                // The delimiter is taken from the builder's parse of the whole
                                // connection string rather than from the split piece, and written
                                // back quoted.
                                GCConnectionStringBuilder builder = new GCConnectionStringBuilder(connectionString);
                                string con = builder.GetItem("ColumnDelimiter");
                                dataSourceFilesss.Append($"{key}=\"{con}\";");
                            }
                            else
                            {
                                dataSourceFilesss.Append($"{key}={value};");
                            }
                        }

                        var dataSourceInfo = new DataSourceInfo
                        {
                            Id = tablePrefix,
                            ConnectionString = dataSourceFilesss.ToString(),
                            Provider = fileContentJson["Provider"].ToString()
                        };
                        var providerFactory = session.Services.GetRequiredService<GrapeCity.Enterprise.Data.DataSource.ProviderManager.IProviderManagerFactory>();
                        var dataManager = new GrapeCity.Enterprise.Data.DataSource.ProviderManager.DataProviderManager(providerFactory, _dataExtractionConfig);
                        var datasetManager = new GrapeCity.Enterprise.Data.DatasetManager.DatasetManager(dataManager);
                        // Extraction is called while the uploaded file is still registered in
                        // FileContentDict, before the finally block removes it.
                        datasetManager.ExtractData(dataSourceInfo, 0);
                        // Insert puts the TablePrefix entry first, so the stored string reads
                        // 'TablePrefix=' plus the 24 hex digits and V0, followed by the rewritten
                        // pairs.
                        fileContentJson["ConnectionString"] = dataSourceFilesss.Insert(0, tablePrefixStr).ToString();

                        // The file name and the base64 payload are dropped, leaving the URI in the
                        // connection string as the only link to the stored file.
                        fileContentJson.Remove("FileName");
                        fileContentJson.Remove("DataSourceFileAttachment");

                        fileContent = fileContentJson.ToString();
                    }
                }
                finally
                {
                    // source stays null if the upload or Add failed before it was set, and then
                    // there is no entry to remove.
                    if (!string.IsNullOrEmpty(source?.Id))
                    {
                        DataSourceFileHelper.FileContentDict.TryRemove(source.Id);
                    }
                }
            }
            else if (connectionString.Contains(";EmbeddedData="))
            {
                // Same prefix scheme as the attachment path: 24 hex digits as the extraction id,
                // with V0 appended in the stored TablePrefix.
                var tablePrefix = Guid.NewGuid().ToString("N").Substring(8);
                StringBuilder dataSourceFilesss = new StringBuilder();
                string tablePrefixStr = string.Empty;
                // The quote-aware split keeps semicolons inside quoted values, such as embedded
                // rows, from cutting a pair apart.
                var subStrings = SplitConnectionString(connectionString);
                foreach (var sub in subStrings)
                {
                    // Embedded data is copied whole, because splitting it on '=' would break the
                    // data it carries.
                    if (sub.StartsWith("EmbeddedData="))
                    {
                        dataSourceFilesss.Append($"{sub};");
                        continue;
                    }

                    string[] tmpArray = sub.Split('=');

                    // Unlike the attachment path, any other pair whose value contains '=' is
                    // dropped here, as are empty pieces.
                    if (tmpArray.Count() != 2)
                        continue;

                    if (tmpArray[0] == "TablePrefix")
                    {
                        tablePrefixStr = $"{tmpArray[0]}={tablePrefix}V0;";
                    }
                    else
                    {
                        dataSourceFilesss.Append($"{tmpArray[0]}={tmpArray[1]};");
                    }
                }

                var dataSourceInfo = new DataSourceInfo
                {
                    Id = tablePrefix,
                    ConnectionString = dataSourceFilesss.ToString(),
                    Provider = fileContentJson["Provider"].ToString()
                };
                var providerFactory = session.Services.GetRequiredService<GrapeCity.Enterprise.Data.DataSource.ProviderManager.IProviderManagerFactory>();
                var dataManager = new GrapeCity.Enterprise.Data.DataSource.ProviderManager.DataProviderManager(providerFactory, _dataExtractionConfig);
                var datasetManager = new GrapeCity.Enterprise.Data.DatasetManager.DatasetManager(dataManager);
                // Data is extracted from the embedded content under the new id before the
                // connection string is stored with its TablePrefix placed first.
                datasetManager.ExtractData(dataSourceInfo, 0);
                fileContentJson["ConnectionString"] = dataSourceFilesss.Insert(0, tablePrefixStr).ToString();
                fileContent = fileContentJson.ToString();
            }

        }

        // StreamWriter's default encoding is UTF-8; the writer is flushed but not disposed, since
        // disposing it would close the memory stream being returned, which is rewound so the
        // caller reads from the start.
        var ms = new MemoryStream();
        var writer = new StreamWriter(ms);
        writer.Write(fileContent);
        writer.Flush();
        ms.Position = 0;
        return ms;

        // A semantic model from another server names its data source by title: when the document
        // id it holds is not here, it is pointed at the data source document of that title.
        Stream HandleSmartdsDatasource(IStorageSession session, Stream stream)
        {
            // Only the first data source of the semantic model is examined; any others are saved
            // unchanged.
            var semanticModel = new GrapeCity.DataModel.SemanticModeling.SemanticModelDefinition(stream);
            var ds = semanticModel.Model.DataSourceView.DataSources[0];
            var builder = new System.Data.Common.DbConnectionStringBuilder();
            try
            {
                // A connection string the builder cannot parse is ignored, leaving the builder
                // empty, so no documentId is found and the model is saved as it was loaded.
                builder.ConnectionString = ds.UnresolvedConnectionString;
            }
            catch
            {
            }
            // Repointing happens only when a documentId is present and no document of any type has
            // that id.
            if (builder.TryGetValue("documentId", out var documentId) && session.Query<Server.Storage.Document>().FirstOrDefault(d => d.Id == documentId.ToString()) == null)
            {
                // The title match against the data source's Name ignores case and is limited to
                // data source documents.
                var target = session.Query<Server.Storage.Document>().Where(d => d.Value.Title.ToUpper() == ds.Name.ToUpper() && d.Value.DocumentType == "dsc").FirstOrDefault();
                if (target != null)
                {
                    builder["documentId"] = target.Id;
                    // documentVersion is overwritten only when the string already had one; it is
                    // never added.
                    if (builder.ContainsKey("documentVersion"))
                    {
                        builder["documentVersion"] = target.Version;
                    }
                    // The builder's rebuilt string is assigned back to the data source before the
                    // model is saved.
                    ds.ConnectionString = builder.ConnectionString;
                }
            }
            // Saving into a new stream and rewinding it gives the caller content readable from
            // position 0.
            var result = new MemoryStream();
            semanticModel.Save(result);
            result.Position = 0;
            return result;
        }

        // An analysis model from another server names its referenced document by title
        // (DataSource.DocumentName): when the document id it holds is not here, it is pointed at
        // the data source or dataset document of that title.
        void ConfigureModelx(IStorageSession session, JObject json)
        {
            var dataSource = json["DataAnalysisModel"]?["DataSource"];
            var documentId = dataSource?.Value<string>("DocumentId");
            var documentName = dataSource?.Value<string>("DocumentName");
            // Nothing changes when either field is missing or when the referenced id already
            // exists here.
            if (string.IsNullOrEmpty(documentId) || string.IsNullOrEmpty(documentName) ||
                session.Query<Server.Storage.Document>().FirstOrDefault(d => d.Id == documentId) != null)
            {
                return;
            }
            // Unlike dataset references, either a data source or a dataset document may match the
            // title.
            var target = session.Query<Server.Storage.Document>().Where(d => d.Value.Title.ToUpper() == documentName.ToUpper() &&
                (d.Value.DocumentType == "dsc" || d.Value.DocumentType == DATASET_DOC_TYPE)).FirstOrDefault();
            if (target != null)
            {
                // This writes the enclosing method's fileContent, replacing every occurrence of
                // the old id in the text.
                fileContent = fileContent.Replace(documentId, target.Id);
            }
        }
    }

    /// <summary>
    /// 找出字符串substring在原字符串str中的位置
    /// </summary>
    /// <param name="str">原字符串</param>
    /// <param name="sub">要找出字符串位置的子字符串</param>
    /// <returns></returns>
    private static List<int> AllIndexesOf(string str, string sub)
    {
        var all = new List<int>();
        // Each search starts just past the previous match, so matches never overlap: 'a;;b' with
        // ';' gives [1, 2], and 'aaa' with 'aa' gives [0].
        for (var index = 0; ; index += sub.Length)
        {
            index = str.IndexOf(sub, index);
            if (index == -1)
                return all;
            all.Add(index);
        }
    }


    /// <summary>
    /// 将连接字符串解析成键值对
    /// </summary>
    /// <param name="connectionString"></param>
    private static List<string> SplitConnectionString(string connectionString)
    {
        // A trailing ';' makes sure the last pair ends at a split point and is included.
        if (!connectionString.EndsWith(";")) connectionString += ";";
        var smallIndexes = AllIndexesOf(connectionString, "=\"");
        // A '";' right after '=' is the opening quote of a value that begins with ';', not a
        // closing one; for D=";"; the opening is at 1 and only the '";' at 4 counts as closing.
        var largeIndexes = AllIndexesOf(connectionString, "\";")
            .Where(i => connectionString[i - 1] != '=').ToList();

        // 将边界字符位置使用 pair tuple 两两配对存放
        var targetIndexes = smallIndexes.Concat(largeIndexes).OrderBy(i => i).ToList();
        var parttenRanges = new List<(int, int)>();
        // Sorted positions are paired in order, first with second and third with fourth; an
        // unmatched last position forms no range.
        for (var i = 0; i < targetIndexes.Count; i++)
        {
            if ((i + 1) % 2 == 0)
            {
                parttenRanges.Add((targetIndexes[i - 1], targetIndexes[i]));
            }
        }

        var indexes = AllIndexesOf(connectionString, ";");
        // A ';' inside any opening-to-closing range is not a split point; the ';' after a closing
        // quote lies past the range and still splits.
        var fileterIndexes = indexes.Where(i => !parttenRanges.Any(r => i >= r.Item1 && i <= r.Item2)).ToList();

        var result = new List<string>();
        var start = 0;
        // Each piece runs from after the previous split point up to the next one, so ';;' yields
        // an empty piece; for A=1;E="x;y"; the result is A=1 and E="x;y".
        for (var index = 0; index < fileterIndexes.Count; index++)
        {
            result.Add(connectionString.Substring(start, fileterIndexes[index] - start));
            start = fileterIndexes[index] + 1;
        }

        return result;
    }

    /// <summary>
    /// 文件上传完成后对数据源进行相对路径的补全
    /// </summary>
    /// <param name="session"></param>
    /// <param name="serviceProvider"></param>
    /// <param name="documentId"></param>
    /// <param name="token"></param>
    public override void OnUploaded(IStorageSession session, IServiceProvider serviceProvider, string documentId, string token)
    {
        // The stored revision supplies the extension that picks the branch; the analysis model
        // branch also edits and saves this revision.
        var rev = session.Get<Server.Storage.Document>(documentId, null);
        var fileExt = rev.Value.FileExt.TrimStart('.');

        if (fileExt.Equals(CACHED_DATASET_DOC_EXT, StringComparison.OrdinalIgnoreCase))
        {
            bool needTaskManagerToBuild = false;

            // The dataset is scanned for two facts: whether any referenced data source is absent
            // here, and whether any present one uses tenant tokens.
            var dataset = session.GetAttachmentContent<Server.Storage.Document, GrapeCity.Enterprise.Data.Abstraction.DataSetDocument>(rev);
            bool patchIsMultiTenant = false;
            foreach (string datasourceId in dataset.Query.DataSources.Select(ds => ds.Id))
            {
                // Once both facts are known, the scan stops early.
                if (needTaskManagerToBuild && patchIsMultiTenant)
                {
                    break;
                }

                if (!session.Query<Server.Storage.Document>().Where(d => d.Id == datasourceId).Any())
                {
                    // A missing data source sets the flag that skips the build task further down.
                    needTaskManagerToBuild = true;
                    continue;
                }

                // After one tenant-token source is found, the remaining ones are only checked for
                // existence.
                if (patchIsMultiTenant)
                {
                    continue;
                }
                var datasource = session.GetAttachmentContent<Server.Storage.Document, GrapeCity.Enterprise.Data.Abstraction.DataSourceDocument>(datasourceId);
                patchIsMultiTenant = ConnectionStringChecker.HasTenantContextTokens(datasource.ConnectionString);
            }

            if (patchIsMultiTenant)
            {
                // The Dataset entity is looked up by DocId and is only ever patched to true here;
                // a dataset without tenant tokens keeps its stored value.
                var wrappedDataset = session.ReadCacheOrFetch<Dataset>("DocId", documentId);
                wrappedDataset.Value.IsMultiTenant = patchIsMultiTenant;
                session.Update(wrappedDataset, null, "IsMultiTenant patched to true");
                // enforce this write, otherwise task manager could use partial files (to be specific, the meta.json is not written yet) to build dataset graph.
                session.ApplyChanges();
            }

            // Building runs only when every referenced data source was found.
            if (!needTaskManagerToBuild)
            {
                var taskManager = serviceProvider.GetRequiredService<IDatasetTaskManager>();

                // 当平台在 `ServerInitializing = true` 模式下的时候，server 内置数据时用 InMemory 的方式生成 cot，避免需要生成很多文件
                if (bool.TryParse(serviceProvider.GetRequiredService<IConfiguration>()["ServerInitializing"] ?? string.Empty, out bool serverInitializing)
                    && serverInitializing)
                {
                    // Reached only when ServerInitializing parses as true; a missing setting
                    // becomes an empty string, which fails to parse and selects the worker path.
                    taskManager.RunCotTaskInMemoryForBuildInSamplesAsync(serviceProvider, documentId).Wait();
                }
                else
                {
                    // The worker run uses the uploading user; like the in-memory run, it is waited
                    // on, so OnUploaded blocks until the build ends and a failure surfaces as an
                    // AggregateException.
                    taskManager.RunCotTaskInWorkerAsync(serviceProvider, session.CurrentUser, documentId).Wait();
                }
            }
        }
        else if (fileExt.Equals("dsc", StringComparison.OrdinalIgnoreCase))
        {
            var cfg = session.GetAttachmentContent<Server.Storage.Document, GrapeCity.Enterprise.Data.Abstraction.DataSourceDocument>(documentId);
            // Both checks read the same connection string; the entity is updated only when at
            // least one is true, and then both flags are written, so a tenant-only source gets
            // UseUserContext false.
            bool usecontext = ConnectionStringChecker.HasUserContextTokens(cfg.ConnectionString);
            bool istenant = ConnectionStringChecker.HasTenantContextTokens(cfg.ConnectionString);
            if (usecontext || istenant)
            {
                var wrappedDataSource = session.ReadCacheOrFetch<Server.Dataset.DataSource>("DocId", documentId);
                wrappedDataSource.Value.UseUserContext = usecontext;
                wrappedDataSource.Value.UseMultiTenant = istenant;
                session.Update(wrappedDataSource, null, "Uploaded");
            }
        }
        else if (fileExt.Equals(ANALYSIS_DATA_MODEL_DOC_EXT, StringComparison.OrdinalIgnoreCase))
        {
            var content = session.GetAttachmentContent<Server.Storage.Document, IDataAnalysisModel>(documentId);

            // 设定 ModelType
            rev.Value.Meta = Utils.Utils.AddOrUpdateDocumentMeta(rev.Value.Meta, "ANALYSIS_MODEL_TYPE", content.Type.ToString());
            // The revision is saved with its own attachment, so only the meta changes.
            session.Update(rev.RefId, rev.Value, rev.AttachmentId);

            // Only workbook models get a cached model built; other model types just get the meta
            // above.
            if (content.Type == ModelType.Workbook)
            {
                bool dataSourceNotFound = false;
                int dataSourceCount = 0; 
                // 检查所有引用数据源所指定的文档是否确实存在
                foreach (var depdsId in content.DataSources.Where(ds => ds.Type == DataSourceType.Referenced).Select(ds => ds.Read<IReferencedDatasource>().DocumentId))
                {
                    dataSourceCount++;
                    // The first referenced document that cannot be fetched stops the count.
                    if (session.Fetch<Server.Storage.Document>(depdsId) is null)
                    {
                        dataSourceNotFound = true;
                        break;
                    }
                }

                // 交给 TaskManager 生成 CachedModel
                var taskManager = serviceProvider.GetRequiredService<ICachedModelTaskManager>();
                // A rebuild needs at least one referenced data source and none missing; a workbook
                // with no referenced sources, or with one missing, gets an empty cached model
                // instead.
                if (!dataSourceNotFound && dataSourceCount > 0)
                {
                    // 当平台在 `ServerInitializing = true` 模式下的时候，server 内置数据时用 InMemory 的方式生成 cot，避免需要生成很多文件
                    if (bool.TryParse(serviceProvider.GetRequiredService<IConfiguration>()["ServerInitializing"] ?? string.Empty, out bool serverInitializing)
                    && serverInitializing)
                    {
                        // These tasks are not awaited: OnUploaded returns at once and the
                        // continuation only logs, so a failure never reaches the caller, and a
                        // cancelled task logs nothing.
                        taskManager.ReBuildModelInMemoryForBuildInSamplesAsync(documentId, session.CurrentUser, content)
                            .ContinueWith(t =>
                            {
                                if (t.IsCompletedSuccessfully)
                                {
                                    _logger?.LogInformation("build built-in sample cached model data successfully");
                                }
                                else if (t.IsFaulted)
                                {
                                    _logger?.LogError(t.Exception?.GetBaseException(), "failed to build built-in sample cached model data");
                                }
                            }, TaskContinuationOptions.ExecuteSynchronously);
                    }
                    else
                    {
                        // The normal rebuild runs as the uploading user, and its result is
                        // likewise only logged.
                        taskManager.RebuildModelAsync(documentId, session.CurrentUser, content)
                            .ContinueWith(t =>
                            {
                                if (t.IsCompletedSuccessfully)
                                {
                                    _logger?.LogInformation("[OnUploaded] build cached model data successfully");
                                }
                                else if (t.IsFaulted)
                                {
                                    _logger?.LogError(t.Exception?.GetBaseException(), "[OnUploaded] failed to build cached model data");
                                }
                            }, TaskContinuationOptions.ExecuteSynchronously);
                    }
                }
                else
                {
                    // The empty build is given no user, and its outcome is logged the same way.
                    taskManager.BuildEmptyModelAsync(documentId, content)
                        .ContinueWith(t =>
                        {
                            if (t.IsCompletedSuccessfully)
                            {
                                _logger?.LogInformation("[OnUploaded] build empty cached model successfully");
                            }
                            else if (t.IsFaulted)
                            {
                                _logger?.LogError(t.Exception?.GetBaseException(), "[OnUploaded] failed to build empty cached model");
                            }
                        }, TaskContinuationOptions.ExecuteSynchronously);
                }
            }
        }
    }
}
