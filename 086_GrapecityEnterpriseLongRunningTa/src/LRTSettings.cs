using System;

namespace Grapecity.Enterprise.LongRunningTask {

    /// <summary>
    /// Per-job settings; the static defaults are only applied where a property initializer uses
    /// them.
    /// </summary>
    public class LRTSettings {
        public static readonly TimeSpan DefaultMaxJobExecutionTime = TimeSpan.FromSeconds(180);
        public static readonly TimeSpan DefaultPollInterval = TimeSpan.FromSeconds(1);
        public static readonly TimeSpan SuggestedInstantResponseTimeout = TimeSpan.FromSeconds(5);

        /// <summary>
        /// The maximum duration of how the job can run. Job task will be cancelled after this period.
        /// When null, the job run time is not limited.
        /// </summary>
        public TimeSpan? MaxExecutionTime { get; set; }

        /// <summary>
        /// Determines for how long to wait for the job to finish before responding in the first request.
        /// When job finishes in given period, it is directly responded with job results:
        /// Non-null value => respond with direct results - HTTP 200, body containing job results, Http headers: LRTStatusLocation: lrtStatusLocation
        /// Null value => respond with timeout instead of results: HTTP 202, Http headers:  Location: lrtStatusLocation
        ///</summary>
        public TimeSpan? InstantResponseTimeout { get; set; }

        /// <summary>
        /// Determines how often is the status provider checked for changes before responding to the client.
        /// Default value <see cref="DefaultPollInterval"/>.
        /// </summary>
        public TimeSpan? PollInterval { get; set; } = DefaultPollInterval;
        /// <summary>
        /// Optional extra metadata.
        /// </summary>
        public string Meta { get; set; }
    }
}
