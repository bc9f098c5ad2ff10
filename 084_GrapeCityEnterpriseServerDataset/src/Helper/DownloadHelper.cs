/*
 * Builds download payloads for stored documents by adding data to their serialized form that the
 * receiver would otherwise lack. For file-based data sources it embeds either a base64 data pack
 * read through the provider manager, or the bytes and file name of a referenced data source file.
 * For datasets and models it replaces the names of referenced data sources with the current titles
 * of those documents. Other model file types pass through unchanged. Every lookup of another
 * document runs on a session impersonating the local admin user, which is opened and disposed for
 * that lookup only.
 */
using System;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using GrapeCity.DataModel.SemanticModeling;
using GrapeCity.DataModel.SemanticModeling.Definition;
using GrapeCity.Enterprise.Data.DataSource.ProviderManager;
using GrapeCity.Enterprise.Data.DatasetManager;
using GrapeCity.Enterprise.Storage.Facade;
using GrapeCity.Enterprise.Analysis.Modeling.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Serialization;
using Grapecity.Enterprise.Server.Storage;

namespace Grapecity.Enterprise.Server.Dataset.Helper
{
    static class DownloadHelper
    {
        /// <summary>
        /// Returns the attachment parsed as JSON, adding fields only when Provider is one of
        /// DatasetPlugin.FileDatasourceTypes. The StreamReader disposes the attachment stream, so
        /// the caller cannot read it again afterwards.
        /// </summary>
        public static async Task<JObject> GetDataSourceDownloadArtifactsAsync(IStorageSession session, IProviderManager providerManager, Stream attachment)
        {
            using (var reader = new StreamReader(attachment))
            {
                var streamString = await reader.ReadToEndAsync();
                var streamJson = JObject.Parse(streamString);
                // A missing Provider key makes the indexer return null, and ToString then throws.
                var provider = streamJson["Provider"].ToString();
                if (DatasetPlugin.FileDatasourceTypes.Contains(provider))
                {
                    var connectionString = streamJson["ConnectionString"].ToString();
                    var connBuilder = new DbConnectionStringBuilder { ConnectionString = connectionString };
                    // Both keys must be present; if either is missing, control falls to the URI
                    // branch instead.
                    if (connBuilder.TryGetValue("TablePrefix", out object tablePrefix) && 
                        connBuilder.TryGetValue("SchemaDefinition", out object schemaDefinition))
                    {
                        // The prefix is split on 'V': "abcV3" passes "abc" and 3 to
                        // ReadDataSourceDataPackAsync. A prefix without 'V' leaves one segment and
                        // segs[1] throws; a non-numeric second segment makes int.Parse throw. Any
                        // segments past the second are ignored.
                        var segs = tablePrefix.ToString().Split('V');
                        var dataPackSvc = new DataSourceDataPackService(providerManager);
                        using (var packStream = await dataPackSvc.ReadDataSourceDataPackAsync(segs[0], int.Parse(segs[1]), schemaDefinition.ToString()))
                        {
                            // A MemoryStream is converted directly, because ToArray returns its
                            // whole buffer whatever its position. Any other stream is copied from
                            // its current position.
                            if(packStream is MemoryStream msp)
                            {
                                // JObject.Add throws if the JSON already has a DataPack property;
                                // the same holds for the keys added below.
                                streamJson.Add("DataPack", Convert.ToBase64String(msp.ToArray()));
                            }
                            else
                            {
                                using (var mspx = new MemoryStream())
                                {
                                    await packStream.CopyToAsync(mspx);
                                    streamJson.Add("DataPack", Convert.ToBase64String(mspx.ToArray()));
                                }
                            }
                        }
                    }
                    else if (connBuilder.TryGetValue("URI", out object uri) && uri != null && uri.ToString().StartsWith("DataSourceFileId"))
                    {
                        // The file id is parsed from the full connection string, not from the URI
                        // value checked above.
                        var dsfId = DataSourceFileHelper.GetDataSourceFileIdFromConnectionString(connectionString);
                        using (var adminSession = session.Impersonate(Users.LocalAdmin))
                        {
                            var dsf = await adminSession.GetAsync<DataSourceFile>(dsfId);
                            streamJson.Add("FileName", new JValue(dsf.Value.FileName));
                            using (var dsfAttachment = await adminSession.GetAttachmentContentAsync<DataSourceFile>(dsf.Id))
                            {
                                using (var ms = new MemoryStream())
                                {
                                    await dsfAttachment.CopyToAsync(ms);
                                    streamJson.Add("DataSourceFileAttachment", Convert.ToBase64String(ms.ToArray()));
                                }
                            }
                        }
                    }
                }
                // When no branch matches, the parsed JSON comes back with nothing added.
                return streamJson;
            }
        }

        /// <summary>
        /// The attachment is read completely and its reader closed before the document lookups
        /// start.
        /// </summary>
        public static async Task<JObject> GetDataSetDownloadArtifactsAsync(IStorageSession session, Stream attachment)
        {
            string streamString = string.Empty;
            using (var reader = new StreamReader(attachment))
            {
                streamString = await reader.ReadToEndAsync();
            }

            var streamJson = JObject.Parse(streamString);
            using (var adminSession = session.Impersonate(Users.LocalAdmin))
            {
                // A missing Query or DataSources section skips renaming, and the JSON is returned
                // as parsed.
                var dataSources = streamJson?["Query"]?["DataSources"];
                if (dataSources != null)
                {
                    foreach(var datasource in dataSources)
                    {
                        var refDocumentId = datasource.Value<string>("Id");
                        // Each data source costs one sequential query. Entries whose Id matches no
                        // document keep their existing Name.
                        var datasourceEnv = await adminSession.Query<Document>().Where(d => d.Id == refDocumentId).AsAsync(adminSession).FirstOrDefaultAsync();
                        if(datasourceEnv != null)
                        {
                            datasource["Name"] = datasourceEnv.Value.Title;
                        }
                    }
                }
            }
            
            return streamJson;
        }

        /// <summary>
        /// Writes the result into mStream and leaves it open, so the caller owns it and must rewind
        /// it before reading. The file extension is matched case-sensitively with any leading dot
        /// removed, so both "modelx" and ".modelx" match, but "MODELX" falls to the plain copy.
        /// </summary>
        public static async Task GetModelDownloadWithPatchAsync(IStorageSession session, Envelope<Document> document, Stream mStream) 
        {
            using (var stream = await session.GetAttachmentContentAsync(document))
            {
                if (document.Value.FileExt.TrimStart('.') == "modelx")
                {
                    var streamJson = new JObject();
                    using (var srTemp = new StreamReader(stream, Encoding.UTF8))
                    using (var jsonReaderTemp = new JsonTextReader(srTemp))
                    {
                        streamJson = await JObject.LoadAsync(jsonReaderTemp);
                    }
                    // Without a DataAnalysisModel section the JSON is still written back out,
                    // re-serialized but otherwise unchanged.
                    if (streamJson?["DataAnalysisModel"] != null)
                    {
                        var model = DataAnalysisModelSerializer.FromJObject(streamJson["DataAnalysisModel"] as JObject, false);
                        // count is incremented at the top of every iteration, including
                        // non-referenced sources, so it equals the zero-based position of the
                        // current source in the JSON DataSources array. For example, the third
                        // source gives count 2.
                        int count = -1;
                        foreach (var datasource in model.DataSources)
                        {
                            count++;
                            if (datasource.Type == DataSourceType.Referenced)
                            {
                                using (var adminSession = session.Impersonate(Users.LocalAdmin))
                                {
                                    var docReference = datasource.Read<IReferencedDatasource>();
                                    var documentName = await adminSession.Query<Document>()
                                                                                   .Where(d => d.Id == docReference.DocumentId)
                                                                                   .Select(s => s.Value.Title)
                                                                                   .AsAsync(adminSession)
                                                                                   .FirstOrDefaultAsync();
                                    if (!string.IsNullOrEmpty(documentName))
                                    {
                                        // When the JSON has a single DataSource object, every
                                        // referenced title is written there, and the last one
                                        // wins. Otherwise the title goes to the matching array
                                        // element's UnderlyingDataSource, which must exist or the
                                        // assignment throws.
                                        if (streamJson["DataAnalysisModel"]["DataSource"] != null)
                                        {
                                            streamJson["DataAnalysisModel"]["DataSource"]["DocumentName"] = documentName;
                                        }
                                        else
                                        {
                                            streamJson["DataAnalysisModel"]["DataSources"].ElementAt(count)["UnderlyingDataSource"]["DocumentName"] = documentName;
                                        }
                                    }
                                }
                            }
                        }

                    }
                    // leaveOpen is true, so disposing the writers does not close mStream.
                    using (var sw = new StreamWriter(mStream, Encoding.UTF8, -1, true))
                    using (var jsonWriter = new JsonTextWriter(sw))
                    {
                        JsonSerializer js = new JsonSerializer();
                        js.Serialize(jsonWriter, streamJson);
                        // Flushing asynchronously pushes the buffered JSON through to mStream
                        // before the writers are disposed.
                        await jsonWriter.FlushAsync();
                    }
                }
                else
                {
                    if (document.Value.FileExt.TrimStart('.') == "smdsc")
                    {
                        var semanticModel = new SemanticModelDefinition(stream);
                        // Only the first data source of the view is examined; an empty list throws
                        // here.
                        var ds = semanticModel.Model.DataSourceView.DataSources[0];
                        var defaultConnBuilder = new DbConnectionStringBuilder();
                        // A connection string that cannot be parsed is ignored. The builder stays
                        // empty, the lookup is skipped, and the model is saved unchanged.
                        try
                        {
                            defaultConnBuilder.ConnectionString = ds.UnresolvedConnectionString;
                        }
                        catch
                        {

                        }
                        // DbConnectionStringBuilder matches keys case-insensitively, so a key
                        // spelled "DocumentId" is also found.
                        if (defaultConnBuilder.ContainsKey("documentId") && !string.IsNullOrEmpty(defaultConnBuilder["documentId"].ToString()))
                        {
                            using (var adminSession = session.Impersonate(Users.LocalAdmin))
                            {
                                var datasourceDocId = defaultConnBuilder["documentId"].ToString();
                                var cmd = adminSession.Query<Document>()
                                                        .Where(d => d.Id == datasourceDocId)
                                                        .Select(s => s.Value.Title)
                                                        .AsAsync(adminSession);
                                var documentName = await cmd.FirstOrDefaultAsync();
                                if (!string.IsNullOrEmpty(documentName))
                                {
                                    ds.Name = documentName;
                                }

                            }
                        }
                        // The model is saved whether or not the data source was renamed.
                        semanticModel.Save(mStream);
                    }
                    else
                    {
                        // Download the attachment
                        await stream.CopyToAsync(mStream);
                    }
                }
            }
        }
    }
}
