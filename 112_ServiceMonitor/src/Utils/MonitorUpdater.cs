/*
 * Holds the updater's working directory name and its assembly file name, MonitorUpdater.dll.
 */
namespace ServiceMonitor.Utils;

public static class MonitorUpdater
{
    public const string WorkingDirectory = "MonitorUpdater";
    public const string AssemblyName = "MonitorUpdater" + ".dll";
}
