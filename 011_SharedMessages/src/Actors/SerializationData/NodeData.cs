/*
 * Plain node record; it does not derive from BaseMessage, so it declares its own Secret.
 * CreateDate and LastModifyDate are non-nullable and default to DateTime.MinValue.
 */
using System.Collections.Generic;
using System;

namespace SharedMessages.Actors.SerializationData;

public sealed class NodeData
{
    public string Id;
    public string Name;
    public string Description;
    public string Secret;
    public string Role;
    public DateTime CreateDate;
    public DateTime LastModifyDate;
    public string Host;
    public string Port;
    public string Status;
    public IList<ServiceInfo> Services;
    public IDictionary<string, object> Configuration;
}
