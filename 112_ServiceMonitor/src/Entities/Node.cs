namespace ServiceMonitor.Entities;

/// <summary>
/// A node known to the primary: this monitor, the server's client and each secondary monitor.
/// Kept in conf/nodes.json.
/// </summary>
public class Node
{
    public string Id { get; set; }
    public string Name { get; set; }
    public string Description { get; set; }
    public string Secret { get; set; }
    public string Role { get; set; }
    public string Host { get; set; }
    public string Port { get; set; }
    public string Status { get; set; }
    public DateTime CreateDate { get; set; }
    public DateTime LastModifyDate { get; set; }
}
