using ConfigMigration;
using GrapeCity.Enterprise.Monitor.Common.Utils;
using Xunit;
using V50 = ConfigMigration.Configuration.V50;
using V51 = ConfigMigration.Configuration.V51;
using V60 = ConfigMigration.Configuration.V60;

namespace ServiceMonitor.Tests;

public class ConfigMigrationTests
{
    [Fact]
    public void Migrates_a_5_0_file_to_6_0_keeping_values_and_decoding_connection_strings()
    {
        var plain = "Host=127.0.0.1;Port=5432;UserName=postgres;Password=postgres;Database=wynserverdata;";
        var encoded = EncryptionUtils.Encode(plain);
        var path = Path.Combine(Path.GetTempPath(), $"Cyravex_{Guid.NewGuid():N}.conf");
        File.WriteAllText(path, $@"<?xml version=""1.0"" encoding=""utf-8""?>
<SystemConfig xmlns=""clr-namespace:ConfigMigration.Configuration.V50;assembly=ConfigMigration"">
  <GlobalSettings>
    <IdentityServerUrl>http://10.0.0.5:51980</IdentityServerUrl>
    <EnableEncryptedConnectionString>true</EnableEncryptedConnectionString>
  </GlobalSettings>
  <Cluster>
    <Host>10.0.0.5</Host>
    <Port>51986</Port>
    <Secret>cluster-secret</Secret>
    <Role>primary</Role>
  </Cluster>
  <Services>
    <Server>
      <Urls>http://*:51980</Urls>
      <Storage>
        <StorageType>Postgres</StorageType>
        <ConnectionString>{encoded}</ConnectionString>
      </Storage>
    </Server>
  </Services>
</SystemConfig>");
        try
        {
            new ConfigMigrator(path, "6.0").Migrate();

            var config = (V60.SystemConfig)new V60.ConfigManager().LoadConfig(path);
            Assert.NotNull(config);
            Assert.Equal("10.0.0.5", config.Cluster.Host);
            Assert.Equal("cluster-secret", config.Cluster.Secret);
            Assert.Equal("http://10.0.0.5:51980", config.GlobalSettings.IdentityServerUrl);
            Assert.True(config.GlobalSettings.EnableEncryptedConnectionString);
            var server = config.Services.Server;
            Assert.Equal(encoded, server.Storage.ConnectionString);
            // Services added by 5.1 and 6.0 beside the server.
            Assert.NotNull(config.Services.SchedulerService);
            Assert.NotNull(config.Services.DashboardNodeService);

            var environment = server.GetEnvironments(config).ToDictionary(p => p.Key, p => p.Value);
            Assert.Equal(plain, environment["Storage:ConnectionString"]);
            Assert.Equal("Postgres", environment["Storage:StorageType"]);

            // Writing the file back (as the monitor does when it saves a secret) keeps a server
            // address that is not the default.
            server.Urls = "http://10.0.0.5:51980";
            Assert.Equal(server.Urls, ((V60.SystemConfig)config.Simplize(config)).Services.Server.Urls);
        }
        finally
        {
            File.Delete(path);
        }
    }

    [Fact]
    public void Migrating_a_5_1_file_keeps_a_custom_cot_worker_address()
    {
        var path = Path.Combine(Path.GetTempPath(), $"Cyravex_{Guid.NewGuid():N}.conf");
        File.WriteAllText(path, @"<?xml version=""1.0"" encoding=""utf-8""?>
<SystemConfig xmlns=""clr-namespace:ConfigMigration.Configuration.V51;assembly=ConfigMigration"">
  <Cluster><Host>127.0.0.1</Host><Port>51986</Port><Role>primary</Role></Cluster>
  <Services><CotWorker><Urls>http://127.0.0.1:52083</Urls></CotWorker></Services>
</SystemConfig>");
        try
        {
            new ConfigMigrator(path, "6.0").Migrate();

            var config = (V60.SystemConfig)new V60.ConfigManager().LoadConfig(path);
            Assert.Equal("http://127.0.0.1:52083", new ServiceMonitor.Utils.ServiceProcessStartInfo(config.Services.CotWorker, config).Urls);
        }
        finally
        {
            File.Delete(path);
        }
    }

    [Fact]
    public void Lists_changed_in_place_on_a_fresh_node_are_saved_and_defaults_are_not()
    {
        var config = new V60.SystemConfig();
        config.Services.ReportingWorker = new V60.ReportingWorker();
        config.Services.ReportingWorker.FontsFactorySettings.FallbackFonts.Add("Arial");
        config.Services.ReportingWorker.FontsFactorySettings.Folders[0].Path = "/opt/fonts";
        var path = Path.Combine(Path.GetTempPath(), $"Cyravex_{Guid.NewGuid():N}.conf");
        try
        {
            new V60.ConfigManager().SaveConfig(config.Simplize(config), path);
            // The saved text is read, as a later start reads it.
            var saved = File.ReadAllText(path);
            Assert.Contains("Arial", saved);
            Assert.Contains("/opt/fonts", saved);
        }
        finally
        {
            File.Delete(path);
        }
        Assert.False(new V60.FontsFactorySettings().NeedSerialize(config));

        var fonts51 = new V51.FontsFactorySettings();
        fonts51.FallbackFonts.Add("Arial");
        Assert.True(fonts51.NeedSerialize(null));
        Assert.False(new V51.FontsFactorySettings().NeedSerialize(null));

        var log50 = new V50.LogLevel();
        log50.Override["Cyravex"] = "Debug";
        Assert.True(log50.NeedSerialize(null));
        Assert.False(new V50.LogLevel().NeedSerialize(null));
        var log51 = new V51.LogLevel();
        log51.Override["Cyravex"] = "Debug";
        Assert.True(log51.NeedSerialize(null));
        Assert.False(new V51.LogLevel().NeedSerialize(null));
    }

    [Fact]
    public void Refuses_a_target_release_it_does_not_know()
    {
        var path = Path.GetTempFileName();
        try
        {
            var error = Assert.Throws<Exception>(() => new ConfigMigrator(path, "7.0"));
            Assert.Contains("Unsupported target version", error.Message);
        }
        finally
        {
            File.Delete(path);
        }
    }
}
