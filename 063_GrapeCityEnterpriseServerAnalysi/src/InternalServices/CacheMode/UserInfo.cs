/*
 * Describes the user who requested a lock; LockService captures it from the HTTP request and
 * carries it along when the lock service is serialized.
 */
using System;
using System.Collections.Generic;

namespace GrapeCity.Enterprise.Server.AnalysisModel.InternalServices.CacheMode
{
    public class UserInfo
    {
        public string Key { get; set; }

        public string FriendlyName { get; set; }

        public string Email { get; set; }

        public string[] Roles { get; set; }

        public DateTime? ActiveTime { get; set; }

        public string UserAgent { get; set; }

        public string IPAddress { get; set; }

        public DateTime? LastEffectiveHeartbeatTime { get; set; }

        /// <summary>
        /// Starts empty, so RegisterLockInfo can append a timestamp for each registration.
        /// </summary>
        public List<DateTime> GetLockTime { get; set; } = new();
    }
}
