/*
 * Base for acknowledged messages: each new instance gets a fresh GUID string ID, and UseStreaming
 * is left out of JSON.
 */
using Newtonsoft.Json;
using System;

namespace Grapecity.Enterprise.Scheduler.Common.Messages.Internals.Proxy;

internal abstract class NeedAckMessage
{
    [JsonIgnore]
    public bool UseStreaming { get; set; }

    public string ID { get; set; } = Guid.NewGuid().ToString();
}
