namespace Grapecity.Enterprise.Scheduler.Configuration;

/// <summary>
/// Settings of the schedule service node, bound from the "ScheduleConfig" section.
/// </summary>
public class ScheduleConfig
{
    public ServiceMode Mode { get; set; } = ServiceMode.InProcess;

    public string HostName { get; set; } = "localhost";

    public int Port { get; set; } = 51991;

    public string LogLevel { get; set; } = "INFO";

    public int HeartbeatInterval { get; set; } = 3;

    public int AcceptableHeartbeatPause { get; set; } = 10;

    public float threshold { get; set; } = 12.0f;

    public string AutoDownUnreachable { get; set; } = "off";
}

/// <summary>
/// Settings of a server node that joins the schedule cluster with the role "proxy", bound from
/// the "ScheduleConfig" section.
/// </summary>
public class ScheduleProxyConfig
{
    public ServiceMode Mode { get; set; } = ServiceMode.Proxy;

    public string LocalHost { get; set; } = "localhost";

    public int LocalPort { get; set; } = 51990;

    public string ServerHost { get; set; } = "localhost";

    public int ServerPort { get; set; } = 51991;

    public string LogLevel { get; set; } = "INFO";

    public int HeartbeatInterval { get; set; } = 3;

    public int AcceptableHeartbeatPause { get; set; } = 10;

    public float threshold { get; set; } = 12.0f;
}

/// <summary>
/// Settings of a worker node, bound from the "WorkerConfig" section; Identities become the
/// node's cluster roles.
/// </summary>
public class WorkerConfig
{
    public string LocalHost { get; set; } = "localhost";

    public int LocalPort { get; set; }

    public string ServerHost { get; set; } = "localhost";

    public int ServerPort { get; set; } = 51991;

    public string LogLevel { get; set; } = "INFO";

    public int HeartbeatInterval { get; set; } = 3;

    public int AcceptableHeartbeatPause { get; set; } = 10;

    public float threshold { get; set; } = 12.0f;

    public string[] Identities { get; set; }
}
