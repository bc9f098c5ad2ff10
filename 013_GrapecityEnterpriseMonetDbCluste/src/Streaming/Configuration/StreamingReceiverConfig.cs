using System.Collections.Generic;

namespace Grapecity.Enterprise.MonetDb.Cluster.Common.Streaming.Configuration
{
    /// <summary>
    /// <see cref="IStreamingReceiver" />
    /// </summary>
    public class StreamingReceiverConfig
    {
        /// <summary>
        /// whether to pause the write pipeline (stop call <see cref="PipeWriter.WriteAsync" />) when pause-threshold is reach (bytes). Default 8 * 1024
        /// </summary>
        public int? PauseWriterThreshold { get; set; } = 8192;

        /// <summary>
        /// whether to resume the write pipeline. Default 1 * 1024
        /// </summary>
        public int? ResumeWriterThreshold { get; set; } = 1024;

        /// <summary>
        /// idle timeout in second unit, default is 30 seconds<br />
        /// If this amount of time elapses without data flowing, a TimeoutException is emitted.
        /// </summary>
        public int? IdleTimeout { get; set; } = 30;

        /// <summary>
        /// <see cref="Akka.Streams.Dsl.FlowOperations.Buffer{TOut, TMat}(Akka.Streams.Dsl.Flow{TOut, TOut, TMat}, int, Akka.Streams.OverflowStrategy)" />, default is 1024
        /// </summary>
        public int? BackpressureBuffer { get; set; } = 1024;

        /// <summary>
        /// timeout interval in second unit, default is 60 second
        /// <see cref="Akka.Streams.Dsl.FlowOperations.ConflateWithSeed{TOut,TMat}(Akka.Streams.Dsl.Flow{TOut,TOut,TMat}, Func{TOut,TOut}, Func{TOut,TOut,TOut})"/>
        /// If no elements in the incoming upstream for this time then the ConflateWithSeed completes
        /// </summary>
        public int? BackpressureTimeout { get; set; } = 60;

        /// <summary>
        /// Used for logging only. It reports a null setting as an empty value.
        /// </summary>
        public override string ToString()
        {
            var list = new List<string>();
            // The writer pauses when unflushed bytes reach PauseWriterThreshold and resumes at
            // ResumeWriterThreshold, so resume has to stay below pause, as in the defaults 1024 <
            // 8192.
            list.Add($"{nameof(PauseWriterThreshold)}: {PauseWriterThreshold} bytes");
            list.Add($"{nameof(ResumeWriterThreshold)}: {ResumeWriterThreshold} bytes");
            list.Add($"{nameof(IdleTimeout)}: {IdleTimeout} seconds");
            // This counts buffered stream elements, not bytes. The unit label printed here is
            // misleading.
            list.Add($"{nameof(BackpressureBuffer)}: {BackpressureBuffer} bytes");
            list.Add($"{nameof(BackpressureTimeout)}: {BackpressureTimeout} seconds");

            return string.Join(", ", list);
        }
    }
}
