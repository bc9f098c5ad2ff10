/*
 * Rewrites stored file content so that references to dataset source documents carry a current
 * document id and version, read from the storage session. One path works on JSON: each reference
 * data source in the parsed analysis model is matched to a stored document, and the JSON is
 * patched and reserialized into fileContent. The other path works on a semantic model stream: it
 * rewrites the connection string of the first data source and replaces the stream. Both take the
 * shared context by ref, so the new content or stream reaches the caller.
 */
using GrapeCity.Enterprise.Analysis.Modeling.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Serialization;
using GrapeCity.Enterprise.Storage.Extension;
using GrapeCity.Enterprise.Storage.Facade;
using Grapecity.Enterprise.Server.Plugins;
using Grapecity.Enterprise.Server.Storage;
using Newtonsoft.Json.Linq;
using System;
using System.Data.Common;
using System.IO;
using System.Linq;

namespace Grapecity.Enterprise.Server.Dataset
{
    /// <summary>
    /// Dataset服务端插件
    /// </summary>
    public partial class DatasetPlugin : ServerPlugin
    { 
        #region 原始数据
        /// <summary>
        /// Walks the model's data sources in order and patches the matching JSON; nothing changes
        /// when the DataAnalysisModel key is absent or no data source is a reference.
        /// </summary>
        private void PostProcessingFileContent(ref FileContentContext context)
        {
            if (context.fileContentJson["DataAnalysisModel"] == null) return;
            var dataAnalysisMode = DataAnalysisModelSerializer.FromJObject(context.fileContentJson["DataAnalysisModel"] as JObject);
            // index counts every data source, skipped ones included, so it stays aligned with the
            // element position that ElementAt(index) reads from the JSON DataSources array.
            int index = -1;
            foreach (var datasource in dataAnalysisMode.DataSources)
            {
                index++;
                // underlyingdatasource不需要考虑
                if (datasource.Type != GrapeCity.Enterprise.Analysis.Modeling.Abstractions.DataSourceType.Reference)
                {
                    continue;
                }
                var refDatasource = datasource.Read<IReferencedDatasource>();
                // 如果存在文档id找到数据源文档，存储文档版本
                var docId = refDatasource.DocumentId;
                // Fetch by id first. When the id no longer resolves, the document is looked up by
                // name and both id and version are rewritten; otherwise only the version is
                // refreshed.
                var doc = context.session.Fetch<Document>(docId);
                if (doc == null)
                {
                    // The name comes from the singular DataSource object when present, else from
                    // the UnderlyingDataSource of the array element at index; a missing
                    // UnderlyingDataSource yields null, which skips the lookup.
                    string refDocumentName = string.Empty;
                    if (context.fileContentJson["DataAnalysisModel"]["DataSource"] != null)
                    {
                        refDocumentName = context.fileContentJson["DataAnalysisModel"]["DataSource"].Value<string>("DocumentName");
                    }
                    else if (context.fileContentJson["DataAnalysisModel"]["DataSources"] != null)
                    {
                        refDocumentName = context.fileContentJson["DataAnalysisModel"]["DataSources"].ElementAt(index)["UnderlyingDataSource"]?.Value<string>("DocumentName");
                    }
                    if (!string.IsNullOrEmpty(refDocumentName))
                    {
                        // The title match ignores case through ToUpper on both sides, e.g. a
                        // stored name "Sales" matches the title "SALES". Only documents of type
                        // "dsc" qualify, and the first row the query returns is used, with no
                        // ordering applied.
                        var docs = context.session.Query<Document>().Where(d => d.Value.Title.ToUpper() == refDocumentName.ToUpper()).Where(d => d.Value.DocumentType == "dsc");
                        var latestDoc = docs.Select(s => new { Id = s.Id, Version = s.Version }).FirstOrDefault();
                        if (latestDoc != null)
                        {
                            if (context.fileContentJson["DataAnalysisModel"]["DataSource"] != null)
                            {
                                context.fileContentJson["DataAnalysisModel"]["DataSource"]["DocumentId"] = latestDoc.Id;
                                context.fileContentJson["DataAnalysisModel"]["DataSource"]["DocumentVersion"] = latestDoc.Version;
                            }
                            else if (context.fileContentJson["DataAnalysisModel"]["DataSources"] != null)
                            {
                                context.fileContentJson["DataAnalysisModel"]["DataSources"].ElementAt(index)["UnderlyingDataSource"]["DocumentId"] = latestDoc.Id;
                                context.fileContentJson["DataAnalysisModel"]["DataSources"].ElementAt(index)["UnderlyingDataSource"]["DocumentVersion"] = latestDoc.Version;
                            }
                            // Reserialize so fileContent reflects the patched JSON; without this
                            // only the JObject would change.
                            context.fileContent = context.fileContentJson.ToString();
                        }
                    }
                }
                else
                {
                    if (context.fileContentJson["DataAnalysisModel"]["DataSource"] != null)
                    {
                        context.fileContentJson["DataAnalysisModel"]["DataSource"]["DocumentVersion"] = doc.Version;
                    }
                    else if (context.fileContentJson["DataAnalysisModel"]["DataSources"] != null)
                    {
                        context.fileContentJson["DataAnalysisModel"]["DataSources"].ElementAt(index)["UnderlyingDataSource"]["DocumentVersion"] = doc.Version;
                    }

                    context.fileContent = context.fileContentJson.ToString();
                }
            }
        }

        /// <summary>
        /// 结构模型Semanticmodel非origindataset数据结构模型ConnectionString存储documentid如果存在documentid存储documentVersion
        /// </summary>
        private Stream PostProcessingFileContentStream(ref FileContentContext context)
        {
            // The using disposes the incoming stream on every path. The early return hands back
            // a copy of its content instead.
            using (context.stream)
            {
                GrapeCity.DataModel.SemanticModeling.SemanticModelDefinition semanticModelDefinition = new GrapeCity.DataModel.SemanticModeling.SemanticModelDefinition();
                // Buffered into memory so the bytes outlive the original stream and can be loaded
                // and, when no model is found, handed back.
                var content = new MemoryStream();
                context.stream.CopyTo(content);
                // Rewind after CopyTo, which leaves the position at the end; otherwise Load would
                // start reading at the end and find nothing.
                content.Position = 0;
                semanticModelDefinition.Load(content);
                if (semanticModelDefinition.Model == null)
                {
                    // A fresh stream over the buffered bytes is returned, positioned at zero, so
                    // the caller gets readable content.
                    context.stream = new MemoryStream(content.ToArray());
                    return context.stream;
                }
                // Only the first data source of the view is examined; First throws
                // InvalidOperationException when the view has none.
                var dataSource = semanticModelDefinition.Model.DataSourceView.DataSources.First();
                // DbConnectionStringBuilder parses key=value pairs with case-insensitive keys. If
                // the string is not in that form the assignment throws, the catch leaves the
                // builder empty, and the check below fails, so the connection string is kept.
                var connectiontring = new DbConnectionStringBuilder();
                try
                {
                    //确保 UnresolvedConnectionString 业务上不冲突
                    connectiontring.ConnectionString = dataSource.UnresolvedConnectionString;
                }
                catch
                {
                    //ignore not standard form connectionstring
                }
                // Rewrites only when both keys exist with non-empty values and the version parses
                // to a positive integer, e.g. "documentId=abc;documentVersion=3" passes, while
                // documentVersion=0 or documentVersion=v3 does not.
                if (connectiontring.ContainsKey("documentId") == true &&
                string.IsNullOrEmpty((connectiontring["documentId"]).ToString()) == false &&
                connectiontring.ContainsKey("documentVersion") == true &&
               string.IsNullOrEmpty((connectiontring["documentVersion"]).ToString()) == false &&
               int.TryParse((connectiontring["documentVersion"]).ToString(), out int docversion) == true && docversion > 0)
                {
                    string docId = (connectiontring["documentId"]).ToString();
                    var doc = context.session.Fetch<Document>(docId);
                    if (doc == null)
                    {
                        if (!string.IsNullOrEmpty(dataSource.Name))
                        {
                            // Fallback lookup by the data source name, using the same
                            // case-insensitive title match and "dsc" type filter as the JSON path.
                            var docs = context.session.Query<Document>().Where(d => d.Value.Title.ToUpper() == dataSource.Name.ToUpper()).Where(d => d.Value.DocumentType == "dsc");
                            var latestDoc = docs.Select(s => new { Id = s.Id, Version = s.Version }).FirstOrDefault();
                            if (latestDoc != null)
                            {
                                dataSource.ConnectionString = $"documentId={latestDoc.Id};documentVersion={latestDoc.Version}";
                            }
                        }
                    }
                    else
                    {
                        // Keeps the id and takes the document's current version, e.g. stored
                        // version 3 with the document now at 5 gives
                        // "documentId=abc;documentVersion=5".
                        dataSource.ConnectionString = $"documentId={docId};documentVersion={doc.Version}";
                    }
                }
                // Whenever a model is present it is saved to a new stream, even if the connection
                // string did not change, and the stream is rewound so the caller reads it from the
                // start.
                context.stream = new MemoryStream();
                semanticModelDefinition.Save(context.stream);
                context.stream.Position = 0;
                return context.stream;
            }
        }
        #endregion

        /// <summary>
        /// Bundles the inputs and outputs of the post-processing methods. Because it is a struct,
        /// it is passed by ref so that assignments to fileContent and stream are visible to the
        /// caller.
        /// </summary>
        private struct FileContentContext
        {
            public string fileExtension;
            public JObject fileContentJson;
            public IStorageSession session;
            public string fileContent;
            public Stream stream;
        }
    }
}
