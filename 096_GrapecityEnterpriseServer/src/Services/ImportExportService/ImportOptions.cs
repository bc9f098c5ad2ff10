/*
 * Plain option objects for an import request: the prefix and suffix for imported document names,
 * whether new ids are generated, the available data providers, data source patches and sharing
 * rules. They hold no logic, so their effect depends wholly on the code that reads them.
 */
namespace Grapecity.Enterprise.Server.Services.ImportExportService
{
    public class PatchContent
    {
        public string Conn { get; set; }
        public string Name { get; set; }
        public string Provider { get; set; }
    }

    public class ShareOption
    {
        public string[] Exclude { get; set; }
        public string Id { get; set; }
        public string[] Include { get; set; }
        public string[] Types { get; set; }
    }

    public class ImportOptions
    {
        public string DocPrefix { get; set; }
        public string DocSuffix { get; set; }
        public bool GenerateNewId { get; set; }
        public DataProvider[] LoadedDataProviders { get; set; }
        public PatchContent[] Patchs { get; set; }
        public ShareOption Share { get; set; }
    }

    public class DataProvider
    {
        public string Name { get; set; }
        public string DisplayName { get; set; }
        public ProviderCategory Category { get; set; }
    }
}
