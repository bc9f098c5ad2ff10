/*
 * Models the singleton "_init" record, which names the engine and holds a start time and an expiry
 * time, and the "_plugin" record, which holds a plugin's stored model bytes and model version.
 * CreateNew builds a fresh status; Reset and ExtendExpiryTime both recompute ExpireAt from the
 * current time.
 */
using System;
using GrapeCity.Enterprise.Storage.Annotations;

namespace GrapeCity.Enterprise.Storage.Models
{
#pragma warning disable

    [StorageCollection("_init", Singleton = true)]
    internal class InitStatus
    {
        public const string ENGINE = "Fennetix.Storage";

        public string Engine { get; private set; }

        public DateTimeOffset Start { get; private set; }

        public DateTimeOffset ExpireAt { get; private set; }

        public static InitStatus CreateNew(TimeSpan expireAfter)
        {
            var now = DateTimeOffset.Now;
            // Drops sub-second ticks from Start, e.g. 12:00:05.734 becomes 12:00:05, while
            // ExpireAt below is added to the untruncated time.
            var truncated = new DateTimeOffset(now.Ticks - now.Ticks % TimeSpan.TicksPerSecond, now.Offset); // truncate precision to seconds

            return new InitStatus
            {
                Engine = ENGINE,
                Start = truncated,
                ExpireAt = now + expireAfter,
            };
        }

        public void Reset(TimeSpan expireAfter)
        {
            var now = DateTimeOffset.Now;

            ExpireAt = now + expireAfter;
        }

        /// <summary>
        /// Sets rather than adds: the result is now plus add, whatever the old ExpireAt was.
        /// </summary>
        public void ExtendExpiryTime(TimeSpan add)
        {
            ExpireAt = DateTimeOffset.Now + add;
        }
    }

    [StorageCollection("_plugin", Singleton = true)]
    internal class PluginInfo
    {
        public string Id { get; set; }

        [StorageIndex(StorageIndexType.Unique)]
        public string Plugin { get; set; }

        public int ModelVersion { get; set; }

        public byte[] Model { get; set; }
    }

#pragma warning restore
}
