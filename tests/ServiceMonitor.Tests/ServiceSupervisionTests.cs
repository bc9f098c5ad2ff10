using System.Diagnostics;
using Xunit;
using ConfigManager = ServiceMonitor.Utils.ConfigManager;

namespace ServiceMonitor.Tests;

public class ServiceSupervisionTests
{
    /// <summary>
    /// Two trivial child processes from a 6.0 file: the server waits for the node service it depends
    /// on, each gets its settings as environment variables, one that dies is started again, and all
    /// are stopped at the end.
    /// </summary>
    [Fact]
    public void Starts_services_in_dependency_order_with_their_settings_and_restarts_one_that_dies()
    {
        var root = Path.Combine(Path.GetTempPath(), $"monitor_{Guid.NewGuid():N}");
        var work = Path.Combine(root, "work");
        Directory.CreateDirectory(Path.Combine(root, "Monitor", "conf"));
        Directory.CreateDirectory(work);
        File.WriteAllText(Path.Combine(root, "Monitor", "conf", "Cyravex.conf"), $@"<?xml version=""1.0"" encoding=""utf-8""?>
<SystemConfig xmlns=""clr-namespace:ConfigMigration.Configuration.V60;assembly=ConfigMigration"">
  <GlobalSettings><EnableEncryptedConnectionString>false</EnableEncryptedConnectionString></GlobalSettings>
  <Cluster><Host>127.0.0.1</Host><Port>51986</Port><Role>primary</Role></Cluster>
  <Services>
    <Server>
      <Command>/bin/sh</Command>
      <Assembly></Assembly>
      <Arguments>-c ""tr '\0' '\n' &lt; /proc/$$/environ > server.env; exec sleep 60""</Arguments>
      <WorkingDirectory>work</WorkingDirectory>
      <DependsOn><string xmlns=""https://extendedxmlserializer.github.io/system"">Dashboard Node Worker</string></DependsOn>
      <Storage>
        <StorageType>Postgres</StorageType>
        <ConnectionString>Host=127.0.0.1;Database=wynserverdata;</ConnectionString>
      </Storage>
    </Server>
    <DashboardNodeService>
      <Command>/bin/sh</Command>
      <Arguments>-c ""tr '\0' '\n' &lt; /proc/$$/environ > node.env; exec sleep 60""</Arguments>
      <WorkingDirectory>work</WorkingDirectory>
    </DashboardNodeService>
  </Services>
</SystemConfig>");
        var previous = Directory.GetCurrentDirectory();
        Directory.SetCurrentDirectory(Path.Combine(root, "Monitor"));
        try
        {
            var services = ConfigManager.ServicesConfig.Services.GetServiceList();
            Assert.True(Monitor.StartAllServices(services, out _, CancellationToken.None));

            var server = Monitor.GetService("Server");
            var node = Monitor.GetService("Dashboard Node Worker");
            Assert.Equal(ServiceStatus.Start, server.Status);
            Assert.True(node.Process.StartTime < server.Process.StartTime);

            // The files are complete once the children have replaced themselves with sleep.
            WaitFor(() => File.Exists(Path.Combine(work, "server.env")) && File.Exists(Path.Combine(work, "node.env"))
                          && server.Process.ProcessName == "sleep" && node.Process.ProcessName == "sleep");
            var serverEnv = File.ReadAllLines(Path.Combine(work, "server.env"));
            Assert.Contains("Storage:ConnectionString=Host=127.0.0.1;Database=wynserverdata;", serverEnv);
            Assert.Contains("urls=http://*:51980", serverEnv);
            Assert.Contains("port=52000", File.ReadAllLines(Path.Combine(work, "node.env")));

            var firstPid = node.Process.Id;
            node.Process.Kill();
            WaitFor(() => node.Process.Id != firstPid && node.Status == ServiceStatus.Start);

            Monitor.StopAllServices();
            Assert.Empty(Monitor.Services);
            Assert.True(server.Process.HasExited);
        }
        finally
        {
            Monitor.StopAllServices();
            Directory.SetCurrentDirectory(previous);
            Directory.Delete(root, true);
        }
    }

    private static void WaitFor(Func<bool> condition)
    {
        var watch = Stopwatch.StartNew();
        while (!condition())
        {
            Assert.True(watch.Elapsed < TimeSpan.FromSeconds(15), "Timed out.");
            Thread.Sleep(100);
        }
    }
}
