using System;
using GrapeCity.Enterprise.Storage.Facade.Annotations;

namespace Grapecity.Enterprise.Server.Dataset.GlobalLockService
{
    /// <summary>
    /// One held lock, stored so that every server node sees it. The unique index lets only one
    /// holder add a lock for a category and object; ExpiresAt (UTC) ends a lock that is never
    /// released.
    /// </summary>
    [CompositeIndex(isUnique: true, "Category", "LockObjectHash")]
    public class GlobalLock : ICloneable
    {
        [Required]
        public string Category { get; set; }

        [Required]
        public string LockObjectHash { get; set; }

        public long? NodeId { get; set; }

        public DateTime ExpiresAt { get; set; }

        public object Clone()
        {
            return new GlobalLock { Category = Category, LockObjectHash = LockObjectHash, NodeId = NodeId, ExpiresAt = ExpiresAt };
        }
    }
}
