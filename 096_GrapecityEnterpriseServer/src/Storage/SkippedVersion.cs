/*
 * Pairs a user key with a version string. Both fields are required, and the collection has access
 * control.
 */
using GrapeCity.Enterprise.Storage.Facade.Annotations;

namespace Grapecity.Enterprise.Server.Storage
{
    [CollectionAccessControl]
    public class SkippedVersion
    {
        [Required]
        public string UserKey { get; set; }
        [Required]
        public string Version { get; set; }
    }
}
