using System.Reflection;
using ConfigMigration;
using ServiceMonitor.Services;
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

    /// <summary>The registered database helper queries the server's storage database named in the conf.</summary>
    [Fact]
    public void Database_helper_reaches_the_storage_database_of_the_conf()
    {
        var root = Path.Combine(Path.GetTempPath(), $"monitor_{Guid.NewGuid():N}");
        Directory.CreateDirectory(Path.Combine(root, "conf"));
        File.WriteAllText(Path.Combine(root, "conf", "Cyravex.conf"), $@"<?xml version=""1.0"" encoding=""utf-8""?>
<SystemConfig xmlns=""clr-namespace:ConfigMigration.Configuration.V60;assembly=ConfigMigration"">
  <GlobalSettings><EnableEncryptedConnectionString>false</EnableEncryptedConnectionString></GlobalSettings>
  <Services><Server><Storage><StorageType>Postgres</StorageType><ConnectionString>{Server.Tests.ServerProcess.Admin}</ConnectionString></Storage></Server></Services>
</SystemConfig>");
        // The monitor loads its conf once per process; this test reads its own and puts the loaded one back.
        var loaded = typeof(Utils.ConfigManager).GetField("_servicesConfig", BindingFlags.NonPublic | BindingFlags.Static);
        var (previousConfig, previousDirectory) = (loaded.GetValue(null), Directory.GetCurrentDirectory());
        loaded.SetValue(null, null);
        Directory.SetCurrentDirectory(root);
        try
        {
            Assert.Equal("postgres", new DefaultDBHelper().Query("select current_database()", null, r => { r.Read(); return r.GetString(0); }));
        }
        finally
        {
            loaded.SetValue(null, previousConfig);
            Directory.SetCurrentDirectory(previousDirectory);
            Directory.Delete(root, true);
        }
    }
}
