using System;
using System.Collections.Generic;
using System.Linq;
using Belrovan.SharedResources.Plugin.GraphQL;
using Belrovan.SharedResources.Plugin.Services;
using Grapecity.Enterprise.Server.Plugins;
using Grapecity.Enterprise.Server.Storage;
using GrapeCity.Enterprise.Storage.Facade;
using GraphQL.Types;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace Belrovan.SharedResources.Plugin
{
    /// <summary>
    /// The built-in shared-resources plug-in: themes, images, custom visuals, map data (geoJson and
    /// hierarchies), floor plans, fonts, language resources and web pages. The server constructs it
    /// directly and finds it by the key "sharedResources" (admin resource upload).
    /// </summary>
    public class SharedResourcesPlugin : ServerPlugin
    {
        public static readonly DocumentType ThemeDocType = new DocumentType("theme", "Theme", "Report and dashboard theme", "mdi mdi-palette", new[] { "rdlx-theme" }, containsResource: true);
        // Images and fonts are stored under their media type ("image/png", "font/ttf"), as the font route,
        // the URL checker, audit log and permission code read them.
        public static readonly DocumentType[] ImageDocTypes = new[] { ("png", new[] { "png" }), ("jpeg", new[] { "jpg", "jpeg" }), ("gif", new[] { "gif" }), ("bmp", new[] { "bmp" }), ("svg", new[] { "svg" }) }
            .Select(t => new DocumentType("image/" + t.Item1, "Image", "Image", "mdi mdi-image", t.Item2, containsResource: true)).ToArray();
        public static readonly DocumentType VisualDocType = new DocumentType("visual", "Custom Visualization", "Custom visual", "mdi mdi-chart-bubble", containsResource: true);
        public static readonly DocumentType GeoJsonDocType = new DocumentType("geoJson", "Map Data", "GeoJSON map data", "mdi mdi-map", new[] { "geojson" }, containsResource: true);
        public static readonly DocumentType HierarchyDocType = new DocumentType("hierarchy", "Hierarchy", "Map hierarchy", "mdi mdi-file-tree", containsResource: true);
        public static readonly DocumentType FloorPlanDocType = new DocumentType("floorPlan", "Floor Plan", "Floor plan", "mdi mdi-floor-plan", new[] { "floorPlan" }, containsResource: true);
        public static readonly DocumentType[] FontDocTypes = new[] { "ttf", "otf", "woff", "woff2", "eot", "svg", "webfont" }
            .Select(ext => new DocumentType("font/" + ext, "Font", "Font", "mdi mdi-format-font", new[] { ext }, containsResource: true)).ToArray();
        public static readonly DocumentType LanguageResourceType = new DocumentType("lr", "Language Resource", "Language resource", "mdi mdi-translate", new[] { "csv" }, containsResource: true);
        public static readonly DocumentType WebPageDocType = new DocumentType("wbp", "Web Page", "Web page", "mdi mdi-web");

        public SharedResourcesPlugin() : base("sharedResources", "Shared Resources")
        {
            Description = "Shared resources: themes, images, custom visuals, map data, floor plans, fonts, language resources and web pages";
            IconCssClass = "mdi mdi-folder-multiple-image";
            DocumentTypes = new[] { ThemeDocType }.Concat(ImageDocTypes).Concat(new[] { VisualDocType, GeoJsonDocType, HierarchyDocType, FloorPlanDocType })
                .Concat(FontDocTypes).Concat(new[] { LanguageResourceType, WebPageDocType }).ToArray();
            StorageCollections = new[] { typeof(Visual), typeof(Image), typeof(GeoJson) };
            // The server marks uploaded documents of these types as resources (Document.IsResource).
            ResourceCollections = new[] { new ResourceDescriptor(Key, DocumentTypes.Where(t => t.ContainsResource).Select(t => t.Key).ToList()) { IconCssClass = IconCssClass } };
        }

        public void ConfigureServices(IServiceCollection services, IConfiguration configuration)
        {
            services.AddScoped<ILanguageResourceService, LanguageResourceService>();
            services.AddSingleton<ICustomVisualService, CustomVisualService>();
        }

        /// <summary>
        /// Language resource documents are stored as CSV and read back as LanguageResource.
        /// </summary>
        public void Configure(IStorageSessionFactory sessionFactory)
        {
            sessionFactory.RegisterAttachmentSerializer<LanguageResource>(resource => resource.Serialize(), stream => new LanguageResource().Deserialize(stream));
        }

        public override int DataModelVersion => Migrators.Max(m => m.ToVersion);

        public override IList<ModelMigrator> Migrators => Grapecity.Enterprise.SharedResources.Migration.MigrationEntrance.GetMigrators();

        public override IReadOnlyList<IGraphType> GetGraphQlDocumentExtensions(IComplexGraphType documentType)
        {
            return new IGraphType[]
            {
                new ThemeType(documentType),
                new VisualType(documentType),
                new LanguageResourceType(documentType),
                new WebPageType(documentType),
                new WebPageMutation()
            };
        }

        /// <summary>
        /// Font documents get their original font name as meta; a font whose name can't be read
        /// throws CanNotExtractFontOriginalNameException, which the upload reports as a warning.
        /// Map data documents get their GeoJson record (projection), which dashboards read.
        /// </summary>
        public override void StoreDocument(IStorageSession session, string documentId, object extendedInfo = null)
        {
            if (session.Get<Document>(documentId).Value.DocumentType == GeoJsonDocType.Key
                && !session.Query<GeoJson>().Any(g => g.Value.DocumentId == documentId))
            {
                session.Add(new GeoJson { DocumentId = documentId });
                session.ApplyChanges();
            }
            FontService.HandleFontExtendedInfo(session, documentId);
        }

        /// <summary>
        /// Removes the settings records a deleted visual, image or map document leaves behind.
        /// </summary>
        public override void DeleteDocument(IStorageSession session, string documentId)
        {
            foreach (var visual in session.Query<Visual>().Where(v => v.Value.DocumentId == documentId).ToList())
            {
                session.Delete(visual);
            }
            foreach (var image in session.Query<Image>().Where(v => v.Value.DocumentId == documentId).ToList())
            {
                session.Delete(image);
            }
            foreach (var geoJson in session.Query<GeoJson>().Where(v => v.Value.DocumentId == documentId).ToList())
            {
                session.Delete(geoJson);
            }
            base.DeleteDocument(session, documentId);
        }
    }
}
