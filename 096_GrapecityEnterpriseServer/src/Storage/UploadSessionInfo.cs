/*
 * Tracks a session's deletion flag and last update time, which defaults to the UTC time of
 * construction.
 */
using GrapeCity.Enterprise.Storage.Facade.Annotations;
using System;

namespace Grapecity.Enterprise.Server.Storage
{
    public class UploadSessionInfo
    {
        public DateTime LastUpdate { get; set; } = DateTime.UtcNow;
        public bool Deleted { get; set; }
    }
}
