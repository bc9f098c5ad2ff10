/*
 * Describes the data plugin to its host server; nothing here runs any logic. The constructor fills
 * the base plugin's metadata: authorized routes, the document types and the file extensions they
 * accept, the stored entity types, the embedded client scripts and styles for each UI area, and
 * two settings groups. GetGraphQlDocumentExtensions supplies the GraphQL types that add
 * data-source and dataset queries and mutations to the schema. The public constants tie the
 * document types to the extensions registered in the constructor.
 */
using GraphQL.Types;
using Grapecity.Enterprise.Server.Dataset.COT;
using Grapecity.Enterprise.Server.Dataset.GlobalLockService;
using GrapeCity.Enterprise.Server.Semantic;
using GrapeCity.Enterprise.Server.Semantic.Extensibility.Documents;
using global::Grapecity.Enterprise.Server.Plugins;
using Microsoft.Extensions.Logging;
using System.Collections.Generic;
using GrapeCity.Enterprise.Data.DataSource.ProviderManager;

namespace Grapecity.Enterprise.Server.Dataset
{
    public partial class DatasetPlugin : ServerPlugin
    {
        /// <summary>
        /// The type id and the extension are separate constants that happen to share the value
        /// "smdsc". DocumentTypes uses the first as the type id and the second in the extension
        /// list, so either can change without moving the other.
        /// </summary>
        public const string SEMANTIC_DATA_SOURCE_DOC_TYPE = "smdsc";
        public const string SEMANTIC_DATA_SOURCE_DOC_EXT = "smdsc";
        /// <summary>
        /// Second extension listed under the semantic document type next to
        /// SEMANTIC_DATA_SOURCE_DOC_EXT. A file with either extension maps to that one type.
        /// </summary>
        public const string ANALYSIS_DATA_MODEL_DOC_EXT = "modelx";

        /// <summary>
        /// Same pattern as the semantic pair: "dsc" serves as both the data source type id and its
        /// only registered extension.
        /// </summary>
        public const string DATA_SOURCE_DOC_TYPE = "dsc";
        public const string DATA_SOURCE_DOC_EXT = "dsc";

        /// <summary>
        /// DATASET_DOC_TYPE appears in the dataset type's own extension array. So "dataset" is
        /// accepted as an extension alongside dst, cdst, sdst and pdst, five in all.
        /// </summary>
        public const string DATASET_DOC_TYPE = "dataset";
        public const string DATASET_DOC_EXT = "dst";
        public const string CACHED_DATASET_DOC_EXT = "cdst";
        public const string DATASET_STREAMING_EXT = "sdst";
        public const string DATASET_PUSH_EXT = "pdst";
        public const string DOC_COLLECTION = "documents";

        /// <summary>
        /// Instance state that the constructor never sets, so each field holds null until something
        /// else assigns it.
        /// </summary>
        private DataExtractionConfig _dataExtractionConfig;
        private ILogger<DatasetPlugin> _logger;
        private IProviderManagerFactory _providerManagerFactory;

        [MigrationInfo("ARS 12.2 release", "ars9.sln", "RestApi", "RestApiServer.cs")]
        private const int ModelEditorAutoSaveInterval = 3;
        [MigrationInfo("ARS 12.2 release", "ars9.sln", "RestApi", "RestApiServer.cs")]
        private const int ModelEditorHashClearInterval = 60;

        /// <summary>
        /// Passes "data" and the display name to the base plugin. The rest of the constructor only
        /// assigns declarative lists to inherited properties.
        /// </summary>
        public DatasetPlugin()
            : base("data", "Dataset Management Plugin")
        {
            Description = "Dataset module for BELROVAN prototype";
            IconCssClass = "mdi mdi-file-document-box";
            // Every entry sets AuthorizationRequired. The eight entries with IsApp are the
            // /datasources, /datasets and /models page routes. The other thirteen, including the
            // two after the app routes, are /api routes.
            EndPoints = new[] {
                new EndPoint { Url = "/api/streamingdatasets", AuthorizationRequired = true },
                new EndPoint { Url = "/api/auditlog", AuthorizationRequired = true },
                new EndPoint { Url = "/api/dataset/graphql", AuthorizationRequired = true },
                new EndPoint { Url = "/api/dataset", AuthorizationRequired = true },
                new EndPoint { Url = "/api/semantic", AuthorizationRequired = true },
                new EndPoint { Url = "/api/models", AuthorizationRequired = true },
                new EndPoint { Url = "/api/modeldrafts", AuthorizationRequired = true },
                new EndPoint { Url = "/api/datasetmanagement", AuthorizationRequired = true },
                new EndPoint { Url = "/api/dataprovider", AuthorizationRequired = true },
                new EndPoint { Url = "/api/datasource", AuthorizationRequired = true },
                new EndPoint { Url = "/api/datasets", AuthorizationRequired = true },

                new EndPoint { Url = "/datasources/view", AuthorizationRequired = true, IsApp = true },
                new EndPoint { Url = "/datasets/view", AuthorizationRequired = true, IsApp = true },
                new EndPoint { Url = "/datasets/edit", AuthorizationRequired = true, IsApp = true },
                new EndPoint { Url = "/datasources/edit", AuthorizationRequired = true, IsApp = true },
                new EndPoint { Url = "/datasets/create", AuthorizationRequired = true, IsApp = true },
                new EndPoint { Url = "/datasources/create", AuthorizationRequired = true, IsApp = true },
                new EndPoint { Url = "/models/create", AuthorizationRequired = true, IsApp = true },
                new EndPoint { Url = "/models/edit", AuthorizationRequired = true, IsApp = true },
                new EndPoint { Url = "/api/cot/cancel", AuthorizationRequired = true },
                new EndPoint { Url = "/api/datasources", AuthorizationRequired = true },
            };

            // Arguments run: type id, name, description, icon class, accepted extensions, then
            // MIME types. Only the semantic type accepts application/xml as well as
            // application/json. Its name and description are plain text, where the other two pass
            // key-like strings.
            DocumentTypes = new[] {
                new DocumentType(DATASET_DOC_TYPE, "datasetTypeName", "datasetTypeDescription", "mdi mdi-table-large", new[] {DATASET_DOC_TYPE, DATASET_DOC_EXT, CACHED_DATASET_DOC_EXT, DATASET_STREAMING_EXT, DATASET_PUSH_EXT}, new string[]{"application/json"}),
                new DocumentType(DATA_SOURCE_DOC_TYPE, "datasourceTypeName", "datasourceTypeDescription", "mdi mdi-database", new[] { DATA_SOURCE_DOC_EXT}, new string[]{"application/json"} ),
                new DocumentType(SEMANTIC_DATA_SOURCE_DOC_TYPE, "Semantic Model", "Semantic Model", "gc gc-semantic-model", new[] { SEMANTIC_DATA_SOURCE_DOC_EXT, ANALYSIS_DATA_MODEL_DOC_EXT }, new string[] {"application/xml", "application/json"}),
            };

            // Nine entity types declared as this plugin's storage collections. They include the
            // lock and COT record types from the imported GlobalLockService and COT namespaces.
            StorageCollections = new[]
            {
                typeof(IndexedDataDocument),
                typeof(DataSourceFile),
                typeof(DataSource),
                typeof(Dataset),
                typeof(ModelDraft),
                typeof(CotEntry),
                typeof(CotSearchEntry),
                typeof(GlobalLock),
                typeof(CotUseRecord),
            };

            // Script entries use Embedded with a "ClientApp.dist." resource name. Theme style
            // entries use EmbeddedTheme with a {theme} placeholder in the name. About and Admin
            // get the same five entries. PortalPreload repeats the nine Portal entries, adding a
            // trailing true argument. DesignTime pairs a script and a style for each of seven
            // designer or preview apps. A new bundle must be added under every target that should
            // load it.
            Assets = new[] {
                Asset.JsFile(AssetTarget.About, "dataset-plugin-tiles.js", Embedded("ClientApp.dist.dataset-plugin-tiles.js")),
                Asset.JsFile(AssetTarget.About, "cot-management.js", Embedded("ClientApp.dist.cot-management.js")),
                Asset.ThemeFile(AssetTarget.About, "cot-management.css", EmbeddedTheme("ClientApp.dist.cot-management.{theme}.css")),

                Asset.JsFile(AssetTarget.About, "data-providers-management.js", Embedded("ClientApp.dist.data-providers-management.js")),
                Asset.ThemeFile(AssetTarget.About, "data-providers-management.css", EmbeddedTheme("ClientApp.dist.data-providers-management.{theme}.css")),

                Asset.JsFile(AssetTarget.Admin, "dataset-plugin-tiles.js", Embedded("ClientApp.dist.dataset-plugin-tiles.js")),
                Asset.JsFile(AssetTarget.Admin, "cot-management.js", Embedded("ClientApp.dist.cot-management.js")),
                Asset.ThemeFile(AssetTarget.Admin, "cot-management.css", EmbeddedTheme("ClientApp.dist.cot-management.{theme}.css")),

                Asset.JsFile(AssetTarget.Admin, "data-providers-management.js", Embedded("ClientApp.dist.data-providers-management.js")),
                Asset.ThemeFile(AssetTarget.Admin, "data-providers-management.css", EmbeddedTheme("ClientApp.dist.data-providers-management.{theme}.css")),

                Asset.JsFile(AssetTarget.Portal, "semantic-portal-register.js", Embedded("ClientApp.dist.semantic-portal-register.js")),
                Asset.JsFile(AssetTarget.Portal, "dataset-data-source-portal-register.js", Embedded("ClientApp.dist.dataset-data-source-portal-register.js")),
                Asset.JsFile(AssetTarget.Portal, "dataset-preview-register.js", Embedded("ClientApp.dist.dataset-preview-register.js")),
                Asset.JsFile(AssetTarget.Portal, "datasource-preview-register.js", Embedded("ClientApp.dist.datasource-preview-register.js")),
                Asset.ThemeFile(AssetTarget.Portal, "dataset-data-source-portal-register.css", EmbeddedTheme("ClientApp.dist.dataset-data-source-portal-register.{theme}.css")),
                Asset.JsFile(AssetTarget.Portal, "dataset-sidebar-tab.js", Embedded("ClientApp.dist.dataset-sidebar-tab.js")),
                Asset.ThemeFile(AssetTarget.Portal, "dataset-sidebar-tab.css", EmbeddedTheme("ClientApp.dist.dataset-sidebar-tab.{theme}.css")),
                Asset.JsFile(AssetTarget.Portal, "datasource-sidebar-tab.js", Embedded("ClientApp.dist.datasource-sidebar-tab.js")),
                Asset.ThemeFile(AssetTarget.Portal, "datasource-sidebar-tab.css", EmbeddedTheme("ClientApp.dist.datasource-sidebar-tab.{theme}.css")),

                Asset.JsFile(AssetTarget.PortalPreload, "semantic-portal-register.js", Embedded("ClientApp.dist.semantic-portal-register.js"), true),
                Asset.JsFile(AssetTarget.PortalPreload, "dataset-data-source-portal-register.js", Embedded("ClientApp.dist.dataset-data-source-portal-register.js"), true),
                Asset.JsFile(AssetTarget.PortalPreload, "dataset-preview-register.js", Embedded("ClientApp.dist.dataset-preview-register.js"), true),
                Asset.JsFile(AssetTarget.PortalPreload, "datasource-preview-register.js", Embedded("ClientApp.dist.datasource-preview-register.js"), true),
                Asset.ThemeFile(AssetTarget.PortalPreload, "dataset-data-source-portal-register.css", EmbeddedTheme("ClientApp.dist.dataset-data-source-portal-register.{theme}.css"), true),
                Asset.JsFile(AssetTarget.PortalPreload, "dataset-sidebar-tab.js", Embedded("ClientApp.dist.dataset-sidebar-tab.js"), true),
                Asset.ThemeFile(AssetTarget.PortalPreload, "dataset-sidebar-tab.css", EmbeddedTheme("ClientApp.dist.dataset-sidebar-tab.{theme}.css"), true),
                Asset.JsFile(AssetTarget.PortalPreload, "datasource-sidebar-tab.js", Embedded("ClientApp.dist.datasource-sidebar-tab.js"), true),
                Asset.ThemeFile(AssetTarget.PortalPreload, "datasource-sidebar-tab.css", EmbeddedTheme("ClientApp.dist.datasource-sidebar-tab.{theme}.css"), true),

                Asset.JsFile(AssetTarget.DesignTime, "semantic-designer-app.js", Embedded("ClientApp.dist.semantic-designer-app.js")),
                Asset.ThemeFile(AssetTarget.DesignTime, "semantic-designer-app.css", EmbeddedTheme("ClientApp.dist.semantic-designer-app.{theme}.css")),

                Asset.JsFile(AssetTarget.DesignTime, "dataset-designer-app.js", Embedded("ClientApp.dist.dataset-designer-app.js")),
                Asset.ThemeFile(AssetTarget.DesignTime, "dataset-designer-app.css", EmbeddedTheme("ClientApp.dist.dataset-designer-app.{theme}.css")),

                Asset.JsFile(AssetTarget.DesignTime, "streaming-dataset-designer-app.js", Embedded("ClientApp.dist.streaming-dataset-designer-app.js")),
                Asset.ThemeFile(AssetTarget.DesignTime, "streaming-dataset-designer-app.css", EmbeddedTheme("ClientApp.dist.streaming-dataset-designer-app.{theme}.css")),

                Asset.JsFile(AssetTarget.DesignTime, "push-dataset-designer-app.js", Embedded("ClientApp.dist.push-dataset-designer-app.js")),
                Asset.ThemeFile(AssetTarget.DesignTime, "push-dataset-designer-app.css", EmbeddedTheme("ClientApp.dist.push-dataset-designer-app.{theme}.css")),

                Asset.JsFile(AssetTarget.DesignTime, "datasource-designer-app.js", Embedded("ClientApp.dist.datasource-designer-app.js")),
                Asset.ThemeFile(AssetTarget.DesignTime, "datasource-designer-app.css", EmbeddedTheme("ClientApp.dist.datasource-designer-app.{theme}.css")),

                Asset.JsFile(AssetTarget.DesignTime, "dataset-preview-app.js", Embedded("ClientApp.dist.dataset-preview-app.js")),
                Asset.ThemeFile(AssetTarget.DesignTime, "dataset-preview-app.css", EmbeddedTheme("ClientApp.dist.dataset-preview-app.{theme}.css")),

                Asset.JsFile(AssetTarget.DesignTime, "datasource-preview-app.js", Embedded("ClientApp.dist.datasource-preview-app.js")),
                Asset.ThemeFile(AssetTarget.DesignTime, "datasource-preview-app.css", EmbeddedTheme("ClientApp.dist.datasource-preview-app.{theme}.css")),
            };

            // Each PropertyDescriptor takes a display label, a value kind ("bool" or "list") and a
            // key. Both properties are required and carry defaults: false for the DISTINCT option
            // and a new empty list for the disabled providers. Only the first group sets
            // RequiresRestart, so the second keeps whatever default the settings type has.
            Settings = new[] {
                new SettingsGroup {
                    // The group Key and each property key are the identifiers a stored setting is
                    // found by. Renaming one detaches it from values saved under the old name.
                    Key = "semanticModeling",
                    IconCssClass = "gc gc-semantic-model",
                    Name = "Semantic modeling options",
                    Description = "Semantic modeling options",
                    Properties = new[] {
                        new PropertyDescriptor("Always discourage DISTINCT", "bool", "alwaysDiscourageDistinct") { DefaultValue=false, IsRequired=true }

                    },
                    RequiresRestart = false,
                },
                new SettingsGroup {
                    Key = "dataProviders",
                    IconCssClass = "mdi mdi-database-check",
                    Name = "Data Providers",
                    Description = "Data Providers",
                    Properties = new[] {
                        new PropertyDescriptor("Disabled Data Providers", "list", "disabledDataProviders") { DefaultValue = new List<string>(), IsRequired = true }

                    },
                }
            };
        }

        /// <summary>
        /// Builds fifteen fresh graph type instances on every call. Only DatasetType and the nested
        /// DataSourceType receive documentType, so those two build on the host's document type. The
        /// other thirteen are self-contained query, mutation and schema types.
        /// </summary>
        public override IReadOnlyList<IGraphType> GetGraphQlDocumentExtensions(IComplexGraphType documentType)
        {
            return new IGraphType[] {
                new DataSourceQuery(),
                new DataSourceMutation(),
                new DataSourceCategoryGraphType(),
                new DataSourceGraphType(),
                new DataSourceSchemaGraphType(),
                new DatasourceSchemaTableGraphType(),
                new DatasourceSchemaColumnGraphType(),
                new DataSourceInfoGraphType(),
                new DatasetQuery(),
                new TableSchemaGraphType(),
                new TableSchemaQueryGraphType(),
                new DatasetType(documentType),
                new DataSourceInfoGraphType.DataSourceType(documentType),
                new DataSourceProceduresSchemaGraphType(),
                new ProcedureParametersGraphType(),
            };
        }
    }
}
