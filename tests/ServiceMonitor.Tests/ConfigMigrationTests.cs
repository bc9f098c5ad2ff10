using ConfigMigration;
using GrapeCity.Enterprise.Monitor.Common.Utils;
using Xunit;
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
