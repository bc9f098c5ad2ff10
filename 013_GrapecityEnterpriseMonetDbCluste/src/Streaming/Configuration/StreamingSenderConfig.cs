using System.Collections.Generic;

namespace Grapecity.Enterprise.MonetDb.Cluster.Common.Streaming.Configuration
{
    /// <summary>
    /// <seealso cref="IStreamingSender"/>
    /// </summary>
    public class StreamingSenderConfig
    {
        /// <summary>
        /// whether to pause the write pipeline (stop call <see cref="PipeWriter.WriteAsync"/>) when pause-threshold is reach (bytes). Default 8 * 1024
        /// </summary>
        public int? PauseWriterThreshold { get; set; } = 8192;

        /// <summary>
        /// whether to resume the write pipeline. Default 1 * 1024
        /// </summary>
        public int? ResumeWriterThreshold { get; set; } = 1024;

        /// <summary>
        /// idle timeout in second unit, default is 30 seconds<br/>
        /// If this amount of time elapses without data flowing, a TimeoutException is emitted.
        /// </summary>
        public int? IdleTimeout { get; set; } = 30;

        /// <summary>
        /// <see cref="Akka.Streams.Dsl.FlowOperations.Buffer{TOut,TMat}(Akka.Streams.Dsl.Flow{TOut,TOut,TMat},int,Akka.Streams.OverflowStrategy)"/>, default is 1024
        /// </summary>
        public int? BackpressureBuffer { get; set; } = 1024;

        /// <summary>
        ///  timeout interval in second unit, default is 60 second
        ///  If the downstream signals no demand for this time then the stream fails
        /// </summary>
        public int? BackpressureTimeout { get; set; } = 60;

        /// <summary>
        /// <see cref="Akka.Streams.Dsl.StreamRefs.SourceRef{T}"/>, default is 30 second
        /// May pose a resilience problem if the SourceRef sits around without being materialized for a long time.
        /// </summary>
        public int? SubscriptionTimeout { get; set; } = 30;

        /// <summary>
        /// Logged by the sender constructor. Every value is in seconds or bytes as labelled, except
        /// BackpressureBuffer.
        /// </summary>
        public override string ToString()
        {
            var list = new List<string>();
            // The sender reads each of these with .Value, so a property set to null throws when
            // the pipe or stream is built.
            list.Add($"{nameof(PauseWriterThreshold)}: {PauseWriterThreshold} bytes");
            list.Add($"{nameof(ResumeWriterThreshold)}: {ResumeWriterThreshold} bytes");
            list.Add($"{nameof(IdleTimeout)}: {IdleTimeout} seconds");
            list.Add($"{nameof(BackpressureBuffer)}: {BackpressureBuffer} bytes");
            list.Add($"{nameof(BackpressureTimeout)}: {BackpressureTimeout} seconds");
            // How long the SourceRef waits for a remote subscriber before it fails.
            list.Add($"{nameof(SubscriptionTimeout)}: {SubscriptionTimeout} seconds");

            return string.Join(", ", list);
        }
    }
}
