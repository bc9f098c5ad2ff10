using Grapecity.Enterprise.Server.Storage;
using System.Collections.Generic;

namespace Grapecity.Enterprise.Server.Services.ImportExportService
{
    /// <summary>
    /// One exported system setting in the manifest: its resource type, id and name, its values,
    /// and whether a separate stream (zip entry "{Id}.{Type}") carries its content.
    /// </summary>
    public class Setting
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string Type { get; set; }

        public bool NeedStream { get; set; }

        public Dictionary<string, object> Items { get; set; } = new Dictionary<string, object>();
    }

    /// <summary>
    /// Id of an associated setting in the package and the id it got on import.
    /// </summary>
    public class IdMapping
    {
        public string OriginalId { get; set; }

        public string CurrentId { get; set; }

        public string ResourceType { get; set; }
    }

    public class SettingImportResult
    {
        public bool Success { get; set; }

        /// <summary>
        /// Nothing was imported and that is no failure (the setting was left as it was).
        /// </summary>
        public bool Ignore { get; set; }

        public string Type { get; set; }

        /// <summary>
        /// Id the imported setting has now, for settings that associate to it.
        /// </summary>
        public string MappingID { get; set; }

        public Setting Setting { get; set; }

        public ImportError Error { get; set; }
    }

    public class SettingExportResult
    {
        public bool Success { get; set; }

        public ImportError Error { get; set; }
    }

    /// <summary>
    /// A resource type and the ids of it to export ("$$documents" for documents).
    /// </summary>
    public class ExportItemModel
    {
        public string Type { get; set; }

        public string[] Items { get; set; }
    }
}
