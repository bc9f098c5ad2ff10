/*
 * Holds nullable tuning settings, each with a default, for the receiving and sending sides of
 * streaming, and formats them as one line of text. The sender class adds a subscription timeout.
 * ToString labels thresholds and buffers as bytes and timeouts as seconds.
 */
using System.Collections.Generic;

namespace Grapecity.Enterprise.Scheduler.Common.Streaming.Configuration;

/// <summary>
///     流式传输配置
/// </summary>
public class StreamingReceiverConfig
{
    /// <summary>
    /// The pause default is 1024 * 8 = 8192, eight times the resume default of 1024.
    /// </summary>
    public int? PauseWriterThreshold { get; set; } = 1024 * 8;
    public int? ResumeWriterThreshold { get; set; } = 1024;
    public int? IdleTimeout { get; set; } = 30;
    public int? BackpressureBuffer { get; set; } = 1024;
    public int? BackpressureTimeout { get; set; } = 60;

    public override string ToString()
    {
        var configSettings = new List<string>
        {
            $"{nameof(PauseWriterThreshold)}: {PauseWriterThreshold} bytes", $"{nameof(ResumeWriterThreshold)}: {ResumeWriterThreshold} bytes",
            $"{nameof(IdleTimeout)}: {IdleTimeout} seconds", $"{nameof(BackpressureBuffer)}: {BackpressureBuffer} bytes",
            $"{nameof(BackpressureTimeout)}: {BackpressureTimeout} seconds"
        };
        // With the defaults this gives "PauseWriterThreshold: 8192 bytes, ResumeWriterThreshold:
        // 1024 bytes, IdleTimeout: 30 seconds, ..."; a null setting prints as an empty value, for
        // example "IdleTimeout:  seconds".
        return string.Join(", ", configSettings);
    }
}

public class StreamingSenderConfig
{
    public int? PauseWriterThreshold { get; set; } = 1024 * 8;
    public int? ResumeWriterThreshold { get; set; } = 1024;
    public int? IdleTimeout { get; set; } = 30;
    public int? BackpressureBuffer { get; set; } = 1024;
    public int? BackpressureTimeout { get; set; } = 60;
    /// <summary>
    /// Only the sender config has this setting, and it comes last in its ToString output.
    /// </summary>
    public int? SubscriptionTimeout { get; set; } = 30;

    public override string ToString()
    {
        var configSettings = new List<string>
        {
            $"{nameof(PauseWriterThreshold)}: {PauseWriterThreshold} bytes", $"{nameof(ResumeWriterThreshold)}: {ResumeWriterThreshold} bytes",
            $"{nameof(IdleTimeout)}: {IdleTimeout} seconds", $"{nameof(BackpressureBuffer)}: {BackpressureBuffer} bytes",
            $"{nameof(BackpressureTimeout)}: {BackpressureTimeout} seconds", $"{nameof(SubscriptionTimeout)}: {SubscriptionTimeout} seconds"
        };
        return string.Join(", ", configSettings);
    }
}
