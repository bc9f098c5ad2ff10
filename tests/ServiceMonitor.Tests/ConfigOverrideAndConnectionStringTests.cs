using ConfigMigration;
using Xunit;
using V60 = ConfigMigration.Configuration.V60;

namespace ServiceMonitor.Tests;

public class ConfigOverrideAndConnectionStringTests
{
    [Fact]
    public void Migrating_a_5_1_file_keeps_log_overrides_written_in_lower_case()
    {
        var path = Path.Combine(Path.GetTempPath(), $"Cyravex_{Guid.NewGuid():N}.conf");
        File.WriteAllText(path, @"<?xml version=""1.0"" encoding=""utf-8""?>
<SystemConfig xmlns=""clr-namespace:ConfigMigration.Configuration.V51;assembly=ConfigMigration"">
  <GlobalSettings>
    <LogLevel>
      <Default>Information</Default>
      <Override>
        <Item><Key>system</Key><Value>Error</Value></Item>
        <Item><Key>Microsoft</Key><Value>Warning</Value></Item>
        <Item><Key>IdentityServer4</Key><Value>Warning</Value></Item>
      </Override>
    </LogLevel>
  </GlobalSettings>
  <Cluster><Host>127.0.0.1</Host><Port>51986</Port><Role>primary</Role></Cluster>
</SystemConfig>");
        try
        {
            new ConfigMigrator(path, "6.0").Migrate();

            var config = (V60.SystemConfig)new V60.ConfigManager().LoadConfig(path);
            var overrides = config.GlobalSettings.LogLevel.Override;
            Assert.Equal("Error", overrides.Single(o => string.Equals(o.Key, "System", StringComparison.OrdinalIgnoreCase)).Value);
        }
        finally
        {
            File.Delete(path);
        }
    }

    [Fact]
    public void Analysis_database_service_gets_its_configured_connection_string()
    {
        var custom = "host=127.0.0.1;port=54321;username=monetdb;password=monetdb;database=reports;";
        var path = Path.Combine(Path.GetTempPath(), $"Cyravex_{Guid.NewGuid():N}.conf");
        File.WriteAllText(path, $@"<?xml version=""1.0"" encoding=""utf-8""?>
<SystemConfig xmlns=""clr-namespace:ConfigMigration.Configuration.V60;assembly=ConfigMigration"">
  <Cluster><Host>127.0.0.1</Host><Port>51986</Port><Role>primary</Role></Cluster>
  <Services>
    <AnalysisDBService>
      <AnalysisDBConfig><ConnectionString>{custom}</ConnectionString></AnalysisDBConfig>
    </AnalysisDBService>
  </Services>
</SystemConfig>");
        try
        {
            var config = (V60.SystemConfig)new V60.ConfigManager().LoadConfig(path);

            var environment = config.Services.AnalysisDBService.GetEnvironments(config).ToDictionary(p => p.Key, p => p.Value);
            Assert.Equal(custom, environment["MonetDbCluster:Server:MonetDbServerConfig:MonetDbConnectionString"]);
        }
        finally
        {
            File.Delete(path);
        }
    }
}
