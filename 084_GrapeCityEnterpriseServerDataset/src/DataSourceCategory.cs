/*
 * Describes a data source kind for display: internal name, shown name, grouping category, editor
 * settings and an unavailability flag.
 */
namespace Grapecity.Enterprise.Server.Dataset
{
    public class DataSourceCategory
    {
        public string Name { get; set; }

        public string DisplayName { get; set; }

        public string Category { get; set; }

        public string EditorConfig { get; set; }

        //Adapt（CDB-11164）
        public bool Unavailable { get; set; }
    }
}
