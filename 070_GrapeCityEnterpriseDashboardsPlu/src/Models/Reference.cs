/*
 * Pairs a resource's id and integer version with its name and DocumentType, as four settable
 * properties.
 */
using GrapeCity.Enterprise.Dashboards.Plugin.Utils;

namespace GrapeCity.Enterprise.Dashboards.Plugin.Models
{
    class Reference
    {
        public string RefId { get; set; }
        public int RefVersion { get; set; }
        public string ResourceName { get; set; }
        public DocumentType ResourceType { get; set; }
    }
}
