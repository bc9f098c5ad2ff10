/*
 * Holds the three heartbeat settings of a 6.0 node, where null stands for the built-in default.
 * The constructor and Simplize both turn default values into null, and NeedSerialize reports
 * whether any value differs from its default. The static getters resolve an effective value by
 * falling through current, then scheduler, then global, then the default constant.
 */
using System;

namespace ConfigMigration.Configuration.V60
{
    public class AkkaHeartbeatConfig : IConfigNode, IEquatable<AkkaHeartbeatConfig>
    {
        public int? Interval { get; set; }

        public int? AcceptablePause { get; set; }

        public float? Threshold { get; set; }

        /// <summary>
        /// These constants drive both null-normalization and the final fallback in the getters.
        /// </summary>
        public const int DefaultInterval = 10;
        public const int DefaultAcceptablePause = 30;
        public const float DefaultThreshold = 12.0f;

        public AkkaHeartbeatConfig()
        {

        }

        /// <summary>
        /// Example: (10, 45, 12.0f) gives Interval null, AcceptablePause 45 and Threshold null. The
        /// float comparison is exact, so 12.0001f is kept.
        /// </summary>
        public AkkaHeartbeatConfig(int? interval, int? acceptablePause, float? threshold)
        {
            Interval = interval == DefaultInterval ? null : interval;
            AcceptablePause = acceptablePause == DefaultAcceptablePause ? null : acceptablePause;
            Threshold = threshold == DefaultThreshold ? null : threshold;
        }

        /// <summary>
        /// Ignores prevNode and returns itself unchanged, so a migrated node keeps whatever values
        /// it was built with.
        /// </summary>
        public IConfigNode MigrateFromPrevious(IConfigNode prevNode, IConfigNode root)
        {
            return this;
        }

        /// <summary>
        /// Null and the default value both count as not set, so a node holding only defaults is
        /// left out.
        /// </summary>
        public bool NeedSerialize(IConfigNode root)
        {
            if (Interval != null && Interval.Value != DefaultInterval) return true;
            if (AcceptablePause != null && AcceptablePause.Value != DefaultAcceptablePause) return true;
            if (Threshold != null && Threshold.Value != DefaultThreshold) return true;

            return false;
        }

        /// <summary>
        /// Builds a new instance and leaves this one untouched.
        /// </summary>
        public IConfigNode Simplize(IConfigNode root)
        {
            var simplizedNode = new AkkaHeartbeatConfig()
            {
                Interval = (Interval == null || Interval == DefaultInterval) ? null : Interval,
                AcceptablePause = (AcceptablePause == null || AcceptablePause == DefaultAcceptablePause) ? null : AcceptablePause,
                Threshold = (Threshold == null || Threshold == DefaultThreshold) ? null : Threshold
            };

            return simplizedNode;
        }

        /// <summary>
        /// Compares the raw nullable values, so Interval null and Interval 10 are unequal even
        /// though both resolve to 10.
        /// </summary>
        public bool Equals(AkkaHeartbeatConfig other)
        {
            if (ReferenceEquals(this, other)) return true;
            if (other == null) return false;
            return Interval == other.Interval &&
                AcceptablePause == other.AcceptablePause &&
                Threshold == other.Threshold;
        }

        /// <summary>
        /// Any of the three nodes may be null. Example: current null, scheduler 20 and global 15
        /// give 20; all null gives 10.
        /// </summary>
        public static int GetHeartbeatInterval(AkkaHeartbeatConfig current, AkkaHeartbeatConfig scheduler, AkkaHeartbeatConfig global)
        {
            return current?.Interval ?? scheduler?.Interval ?? global?.Interval ?? AkkaHeartbeatConfig.DefaultInterval;
        }

        public static int GetHeartbeatAcceptablePause(AkkaHeartbeatConfig current, AkkaHeartbeatConfig scheduler, AkkaHeartbeatConfig global)
        {
            return current?.AcceptablePause ?? scheduler?.AcceptablePause ?? global?.AcceptablePause ?? AkkaHeartbeatConfig.DefaultAcceptablePause;
        }

        public static float GetHeartbeatThreshold(AkkaHeartbeatConfig current, AkkaHeartbeatConfig scheduler, AkkaHeartbeatConfig global)
        {
            return current?.Threshold ?? scheduler?.Threshold ?? global?.Threshold ?? AkkaHeartbeatConfig.DefaultThreshold;
        }
    }
}
