/*
 * Checks an uploaded document before it is stored and works out which other documents it refers
 * to. ValidateDocument picks a branch by file extension: data source JSON, the dataset variants,
 * semantic model XML or analysis model JSON. Each branch returns either a valid result with its
 * "dsc" references, content type and extra info, or a failure carrying a numbered error.
 * ValidateDocumentExistence starts from the base existence check and, for "smdsc" imports that add
 * or update, can override it for cache-mode analysis models so that import creates a new document
 * instead of matching an existing one.
 */
using System.Text;
using GrapeCity.DataModel.SemanticModeling;
using GrapeCity.DataModel.SemanticModeling.Definition;
using GrapeCity.Enterprise.Analysis.Modeling.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Serialization;
using Grapecity.Enterprise.Server.Dataset.Model;
using Grapecity.Enterprise.Server.Dataset.Services;
using Grapecity.Enterprise.Server.Plugins;
using Grapecity.Enterprise.Server.Storage;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using CsvHelper;
using System.Data.Common;
using Grapecity.Enterprise.Scheduler.Facade;
using Grapecity.Enterprise.Scheduler.Facade.Models;
using NewLife.Caching;
using GrapeCity.Enterprise.Data.DataSource.ProviderManager;
using Path = System.IO.Path;

namespace Grapecity.Enterprise.Server.Dataset
{
    public partial class DatasetPlugin : ServerPlugin
    {
        #region 重载
        /// <summary>
        /// Branches are tested in order and the first matching extension returns, so each extension
        /// is handled by one branch only.
        /// </summary>
        public override Task<ValidationResult> ValidateDocument(ValidationContext context, FileInfo fileInfo)
        {
            // Any exception not caught inside a branch ends here as a generic InvalidContent
            // failure with no detail. This covers an unreadable file, malformed JSON and a missing
            // nested object.
            try
            {
                #region 数据源
                // Leading dots are stripped, so ".dsc" and "dsc" both match, but the comparison is
                // case-sensitive.
                if (context.FileExtension.TrimStart('.') == DataSourceConstants.DocumentType)
                {
                    using (var fs = fileInfo.OpenRead())
                    using (var sr = new StreamReader(fs))
                    {
                        //验证文件是否完整
                        var content = sr.ReadToEnd();
                        // JObject.Parse throws on malformed or truncated JSON, which turns into
                        // InvalidContent through the outer catch.
                        var jObject = JObject.Parse(content);
                        // Property names come from nameof on the DataSourceDocument members and
                        // are matched ignoring case, so "provider" also satisfies the check.
                        var providerPropTag = jObject.GetValue(nameof(GrapeCity.Enterprise.Data.Abstraction.DataSourceDocument.Provider), StringComparison.OrdinalIgnoreCase);
                        var connectionStringPropTag = jObject.GetValue(nameof(GrapeCity.Enterprise.Data.Abstraction.DataSourceDocument.ConnectionString), StringComparison.OrdinalIgnoreCase);
                        var useAdvancedConfigPropTag = jObject.GetValue(nameof(GrapeCity.Enterprise.Data.Abstraction.DataSourceDocument.UseAdvancedConfig), StringComparison.OrdinalIgnoreCase);
                        // The three required properties are checked in order Provider,
                        // ConnectionString, UseAdvancedConfig with codes 0, 1 and 2. Only the
                        // first missing one is reported.
                        if (providerPropTag == null)
                            return Task.FromResult(ValidationResult.MakeFail(new[] { new ValidationErrorInfo(0, "Invalid file content. Miss \"Provider\" information") }));

                        if (connectionStringPropTag == null)
                            return Task.FromResult(ValidationResult.MakeFail(new[] { new ValidationErrorInfo(1, "Invalid file content. Miss \"ConnectionString\" information") }));
                        
                        if (useAdvancedConfigPropTag == null)
                            return Task.FromResult(ValidationResult.MakeFail(new[] { new ValidationErrorInfo(2, "Invalid file content. Miss \"UseAdvancedConfig\" information") }));
                        
                        //在使用FileDataSync数据集导入时，会存在SchemaDefinition和FileName在ConnectionString中体现的情况（在Designer中存在体现位置）：
                        //示例：URI=DataSourceFileId:0eab672c-3a17-4822-894a-fac741be4e8a;
                        //未使用FileDataSync数据集就不会体现这两个信息
                        if (FileDatasourceTypes.Contains(providerPropTag.Value<string>()))
                        {
                            // The connection string is split into key=value pairs; a string that
                            // cannot be parsed throws and ends as InvalidContent.
                            DbConnectionStringBuilder dbConnectionStringBuilder = new DbConnectionStringBuilder()
                                { ConnectionString = connectionStringPropTag.Value<string>() };
                            //包含DataPack信息时，必须包含SchemaDefinition信息。
                            if (jObject.TryGetValue("DataPack", StringComparison.OrdinalIgnoreCase, out _))
                            {
                                // When the JSON has a DataPack property, the connection string
                                // itself must carry a SchemaDefinition key; otherwise the check
                                // fails with code 3.
                                if (!dbConnectionStringBuilder.TryGetValue("SchemaDefinition", out _))
                                    return Task.FromResult(ValidationResult.MakeFail(new[] { new ValidationErrorInfo(3, "Invalid file content. Miss \"SchemaDefinition\" information") }));
                            }
                            else
                            {
                                // Without DataPack, extra properties are required only when URI
                                // starts with "DataSourceFileId"; any other URI, or no URI,
                                // passes. For example "URI=DataSourceFileId:abc" demands both an
                                // attachment and a file name.
                                if (dbConnectionStringBuilder.TryGetValue("URI", out var uri) && (uri != null && uri.ToString().StartsWith("DataSourceFileId")))
                                {
                                    // Code 3 is shared with the SchemaDefinition failure above,
                                    // and the missing file name uses code 4.
                                    if (jObject.GetValue("DataSourceFileAttachment", StringComparison.OrdinalIgnoreCase) == null)
                                        return Task.FromResult(ValidationResult.MakeFail(new[] { new ValidationErrorInfo(3, "Invalid file content. Miss \"DataSourceFileAttachment\" information") }));

                                    if (jObject.GetValue("FileName", StringComparison.OrdinalIgnoreCase) == null)
                                        return Task.FromResult(ValidationResult.MakeFail(new[] { new ValidationErrorInfo(4, "Invalid file content. Miss \"FileName\" information") }));
                                }
                            }
                        }
                    }

                    // Data sources report no references of their own. Providers outside
                    // FileDatasourceTypes reach this point after only the three basic checks.
                    return Task.FromResult(ValidationResult.MakeValid(Enumerable.Empty<ResourceRef>(), "dsc", "application/json", null));
                }
                #endregion

                #region 数据集
                //加载数据集文件时，判断使用
                if (context.FileExtension.TrimStart('.') == DATASET_DOC_EXT
                    || context.FileExtension.TrimStart('.') == CACHED_DATASET_DOC_EXT
                    || context.FileExtension.TrimStart('.') == DATASET_STREAMING_EXT
                    || context.FileExtension.TrimStart('.') == DATASET_PUSH_EXT
                    )
                {
                    // Gets one "dsc" reference per named data source in the query. Unlike the
                    // model branches, duplicates are not removed here.
                    var resourceRefs = new List<ResourceRef>();
                    bool indexed = false;
                    using (var fs = fileInfo.OpenRead())
                    using (var sr = new StreamReader(fs))
                    {
                        var content = sr.ReadToEnd();
                        var jObject = JObject.Parse(content);
                        // Starts as true because the streaming and push formats skip the query
                        // section and are always reported as indexed.
                        indexed = true;
                        if (context.FileExtension.TrimStart('.') != DATASET_STREAMING_EXT
                            && context.FileExtension.TrimStart('.') != DATASET_PUSH_EXT
                        )
                        {
                            // A missing Query or DataSources property causes a null dereference,
                            // which is reported as InvalidContent by the outer catch.
                            var dataSources = jObject["Query"]["DataSources"];
                            foreach (var dataSource in dataSources)
                            {
                                // The first entry with a missing or empty Name stops validation
                                // with code 5.
                                var dataSourceName = dataSource.Value<string>("Name");
                                if (string.IsNullOrEmpty(dataSourceName))
                                    return Task.FromResult(ValidationResult.MakeFail(new[] { new ValidationErrorInfo(5, "Invalid file content. Miss datasource name information") }));
                                var refDataSource = new ResourceRef("dsc", dataSourceName);
                                resourceRefs.Add(refDataSource);
                            }
                            // Indexed must be present and its text must parse as a boolean, for
                            // example "True"; otherwise the exception becomes InvalidContent.
                            indexed = bool.Parse(jObject["Indexed"].ToString());
                        }
                    }
                    // The indexed flag is passed as the extended document info for the dataset.
                    return Task.FromResult(ValidationResult.MakeValid(resourceRefs, DATASET_DOC_TYPE, "application/json", indexed));
                }
                #endregion

                #region 语义模型
                if (context.FileExtension.TrimStart('.') == "smdsc")
                {
                    List<ResourceRef> modelRefs = new List<ResourceRef>();
                    // This inner catch makes any load or shape problem in the semantic model
                    // report code 6 instead of the generic InvalidContent.
                    try
                    {
                        SemanticModelDefinition  semanticModel = new SemanticModelDefinition();
                        semanticModel.Load(fileInfo);
                        if (semanticModel.Model== null)
                        {
                            return Task.FromResult(ValidationResult.MakeFail(new[] { new ValidationErrorInfo(6, "Invalid semantic model schema.") }));
                        }

                        // Only the first data source of the view is examined. An empty list throws
                        // and is reported as code 6.
                        var ds =semanticModel.Model.DataSourceView.DataSources[0];
                        DbConnectionStringBuilder dbConnectionStringBuilder = new DbConnectionStringBuilder();
                        // A connection string that cannot be parsed is ignored. The builder then
                        // stays empty, no reference is added, and the model is still accepted.
                        try
                        {
                            dbConnectionStringBuilder.ConnectionString = ds.UnresolvedConnectionString;
                        }
                        catch
                        { }

                        // A reference is recorded only when both keys exist, documentId is
                        // non-empty and documentVersion parses to a positive integer. For example,
                        // "documentVersion=0" or "documentVersion=abc" adds nothing.
                        if (dbConnectionStringBuilder.ContainsKey("documentId") && dbConnectionStringBuilder.ContainsKey("documentVersion"))
                        {
                            var documentId = dbConnectionStringBuilder["documentId"];
                            var docId = documentId.ToString();
                            if (!string.IsNullOrEmpty(docId))
                            {
                                var documentVersion = dbConnectionStringBuilder["documentVersion"];
                                var docVersion = documentVersion.ToString();
                                if (int.TryParse(docVersion, out var version) && version > 0)
                                {
                                    string referenceName = ds.Name;
                                    if (!string.IsNullOrWhiteSpace(referenceName))
                                    {
                                        // References are keyed by document type "dsc" plus name,
                                        // so the same data source is never listed twice.
                                        if (!modelRefs.Any(r => r.DocumentType == "dsc" && r.ResourceName == referenceName))
                                        {
                                            ResourceRef refDataSource = new ResourceRef("dsc", referenceName);
                                            modelRefs.Add(refDataSource);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    catch
                    {
                        return Task.FromResult(ValidationResult.MakeFail(new[] { new ValidationErrorInfo(6, "Invalid semantic model schema.") }));
                    }

                    // Semantic models are stored as type "smdsc" with an XML content type, and no
                    // extended info.
                    return Task.FromResult(ValidationResult.MakeValid(modelRefs, "smdsc", "application/xml", null));
                }
                #endregion

                #region 分析模型
                if (context.FileExtension.TrimStart('.') == ANALYSIS_DATA_MODEL_DOC_EXT)
                {
                    object extendedDocumentInfo = null;
                    List<ResourceRef> modelRefs = new List<ResourceRef>();
                    JObject model;
                    // The file is read explicitly as UTF-8. JObject.Load throws if the root is not
                    // a JSON object, which the outer catch turns into InvalidContent.
                    using (var sr = new StreamReader(fileInfo.OpenRead(), Encoding.UTF8))
                    using (var jsonReader = new JsonTextReader(sr))
                    {
                        model =JObject.Load(jsonReader);
                    }

                    // The DataAnalysisModel root property is required; without it the failure at
                    // the end of this branch returns code 8.
                    if (model != null && model["DataAnalysisModel"] != null)
                    {
                        // When neither DataSources nor DataSource is present, the data source
                        // checks are skipped, and the model is accepted with no references but
                        // still gets a ModelType.
                        if (model["DataAnalysisModel"]["DataSources"] != null || model["DataAnalysisModel"]["DataSource"] != null)
                        {
                            IDataAnalysisModel m=null;
                            try
                            {
                                // Serializer errors are reported under code 8 with the exception
                                // message appended.
                                m = DataAnalysisModelSerializer.FromJObject(model["DataAnalysisModel"] as JObject, true);
                            }
                            catch(Exception ex)
                            {
                                return Task.FromResult(ValidationResult.MakeFail(new[] { new ValidationErrorInfo(8, "Invalid analysis model schema: " + ex.Message) }));
                            }
                            // The index keeps the position in m.DataSources so that the matching
                            // raw JSON array element can be read. This relies on the deserialized
                            // list keeping the JSON order.
                            int index = -1;
                            foreach (var dataSource in m.DataSources)
                            {
                                index++;
                                if (dataSource.Type == DataSourceType.Referenced)
                                {
                                    string referenceName = null;
                                    // A singular DataSource takes precedence, and its DocumentName
                                    // is used for every referenced entry.
                                    if (model["DataAnalysisModel"]["DataSource"] != null)
                                        referenceName = model["DataAnalysisModel"]["DataSource"].Value<string>("DocumentName");
                                    else if (model["DataAnalysisModel"]["DataSources"] != null)
                                    {
                                        // If the element has no UnderlyingDataSource, the ?.
                                        // yields null and the check below fails with code 5.
                                        referenceName = model["DataAnalysisModel"]["DataSources"].ElementAt(index)["UnderlyingDataSource"]?.Value<string>("DocumentName");
                                    }

                                    // References are deduplicated by name, so two data sources
                                    // that both point to "Sales" give one reference.
                                    if (!string.IsNullOrWhiteSpace(referenceName))
                                    {
                                        if (!modelRefs.Any(r => r.DocumentType == "dsc" && r.ResourceName == referenceName))
                                        {
                                            ResourceRef refDataSource = new ResourceRef("dsc", referenceName);
                                            modelRefs.Add(refDataSource);
                                        }
                                    }
                                    else
                                    {
                                        return Task.FromResult(ValidationResult.MakeFail(new[] { new ValidationErrorInfo(5, "Invalid file content. Miss datasource name information") }));
                                    }
                                }
                                else if (dataSource.Type == DataSourceType.Embedded)
                                {
                                    // An embedded source must name a loaded provider, with the key
                                    // matched ignoring case, that is not an extraction data access
                                    // provider; otherwise validation fails with code 7.
                                    var hasSupported = _providerManagerFactory.LoadedProviders
                                        .Any(d => !d.Value.IsExtractionDataAccessProvider &&
                                                  string.Compare(d.Key, dataSource.Read<IEmbeddedDataSource>().Provider, true) == 0);
                                    if (!hasSupported)
                                        return Task.FromResult(ValidationResult.MakeFail(new[] { new ValidationErrorInfo(7, "Invalid file content. Provider Not supported.") }));
                                }
                                else
                                {
                                    // Any data source type other than Referenced or Embedded fails
                                    // with code 8.
                                    return Task.FromResult(ValidationResult.MakeFail(new[] { new ValidationErrorInfo(8, "Invalid analysis model schema.") }));
                                }
                            }
                        }

                        // A ModelType of "cachemode" in any letter case gives CacheMode. A missing
                        // or different value gives Live, because the comparison with null is
                        // nonzero.
                        extendedDocumentInfo = new AnalysisModelInfo()
                        {
                            ModelType = string.Compare(model["DataAnalysisModel"].Value<string>("ModelType"), "cachemode", true) == 0 ? ModelType.CacheMode : ModelType.Live,
                        };
                    }
                    else
                    {
                        return Task.FromResult(ValidationResult.MakeFail(new[] { new ValidationErrorInfo(8, "Invalid analysis model schema.") }));
                    }
                    // The model type travels as extended document info and is read back by
                    // ValidateDocumentExistence when the key type is ExtendedDocumentInfo.
                    return Task.FromResult(ValidationResult.MakeValid(modelRefs, "smdsc", "application/json", extendedDocumentInfo));
                }
                #endregion
                // An extension that no branch recognizes fails with InvalidContent.
                return Task.FromResult(ValidationResult.MakeFail(new[] { ValidationErrors.InvalidContent }));
            }
            catch
            {
                return Task.FromResult(ValidationResult.MakeFail(new[] { ValidationErrors.InvalidContent }));
            }
        }

        public override Storage.ExistenceValidationResult ValidateDocumentExistence(Server.Storage.ExistenceValidationContext context,
            GrapeCity.Enterprise.Storage.Facade.IStorageSession storageSession)
        {
            // The base result is computed first and is returned unchanged unless one of the
            // overrides below applies.
            var result = base.ValidateDocumentExistence(context, storageSession);
            if (context.DocumentType == "smdsc")
            {
                // Only valid imports that would add or update a document are considered. Other
                // outcomes from the base check pass through.
                if (result.IsValid && (result.ImportDocumentOperation == Storage.DocumentOperation.Add ||
                                       result.ImportDocumentOperation == Storage.DocumentOperation.Update))
                {
                    // When keyed by extended info, a cache-mode analysis model gets
                    // NotExistModelName with its flag set to true and the existing id kept.
                    if (context.KeyType == ExistenceValidationKeyType.ExtendedDocumentInfo &&
                        context.ExtendedDocumentInfo is AnalysisModelInfo &&
                        (context.ExtendedDocumentInfo as AnalysisModelInfo).ModelType == ModelType.CacheMode)
                    {
                        return new Storage.ExistenceValidationResult(Storage.ExistenceValidationType.NotExistModelName, true,
                            result.ExistingId);
                    }

                    // When keyed by content, the raw text is read to detect a cached model,
                    // because the stream carries no parsed model type.
                    if (context.KeyType == ExistenceValidationKeyType.DocumentContent && context.DocumentStream != null)
                    {
                        try
                        {
                            // leaveOpen is true so the caller's stream is not disposed, a buffer
                            // size of -1 means the default size, and the encoding is detected from
                            // any byte order mark.
                            using (var sr = new StreamReader(context.DocumentStream, Encoding.UTF8, true, -1, true))
                            {
                                var content = sr.ReadToEnd();
                                // The position is reset so later readers start from the beginning.
                                // A stream that cannot seek throws here, and the failure is only
                                // logged.
                                context.DocumentStream.Position = 0;
                                //分析模型的文档名作为文档键值时，模型类型是否为CachedModel对判定导入模型时创建新的文档起作用
                                if (_matchCachedModelCotent.IsMatch(content))
                                {
                                    // Matching content is reported as NotExist with a freshly
                                    // generated Guid as its id, so the import creates a new
                                    // document.
                                    return new Storage.ExistenceValidationResult(Storage.ExistenceValidationType.NotExist, default,(Guid.NewGuid()).ToString());
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // A read or seek error is logged and the base result is returned
                            // unchanged.
                            _logger.LogError(ex, "[ValidateDocumentExistence]Import failed.");
                        }
                    }
                }
            }
            return result;
        }
        #endregion
    }
}
