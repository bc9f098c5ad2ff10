using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using StartCyravexServices;
using Xunit;
using V60 = ConfigMigration.Configuration.V60;

public class StartCyravexServicesTests : IDisposable
{
    private readonly string _installPath = Path.Combine(Path.GetTempPath(), Tool.UniqueName("cyravex_"));

    private string ConfPath => Path.Combine(_installPath, "Monitor", "conf", "Cyravex.conf");

    public StartCyravexServicesTests()
    {
        Directory.CreateDirectory(Path.GetDirectoryName(ConfPath));
        // A 6.0 file as the monitor writes it.
        var config = new V60.SystemConfig { Services = new V60.Services { Server = new V60.Server() } };
        new V60.ConfigManager().SaveConfig(config.Simplize(config), ConfPath);
    }

    public void Dispose() => Directory.Delete(_installPath, true);

    /// <summary>The settings the monitor hands the server it starts from the filled file.</summary>
    private Dictionary<string, string> ServerEnvironment()
    {
        Assert.DoesNotContain("Port=", File.ReadAllText(ConfPath)); // stored encrypted
        var config = (V60.SystemConfig)new V60.ConfigManager().LoadConfig(ConfPath);
        Assert.True(config.GlobalSettings.EnableEncryptedConnectionString);
        return config.Services.Server.GetEnvironments(config).ToDictionary(p => p.Key, p => p.Value);
    }

    [Fact]
    public void FilledConfHandsTheMonitorPlainConnectionStrings()
    {
        // The fill of -d/-c; the program itself restores its backup here, where no service starts.
        Util.FillCyravexConf(ConfPath, "Postgres", Tool.Pg, false, false, true);

        var environment = ServerEnvironment();
        Assert.Equal("Database=wynserverdata;" + Tool.Pg, environment["Storage:ConnectionString"]);
        Assert.Equal("Database=wyndatacache;" + Tool.Pg, environment["DataExtraction:ConnectionString"]);
        Assert.Equal("Database=wynis;" + Tool.Pg, environment["IdentityServer:ConnectionString"]);
    }

    [Fact]
    public void InstallerRunFillsTheBuiltInDatabaseThenStopsWhereNoBundledPostgresIs()
    {
        var (exit, output) = Tool.Run("StartCyravexServices", "-p", _installPath, "-w", "-e");

        Assert.Equal(301, exit); // no bundled PostgreSQL zip (ErrorType.UnzipPostgresZipFailed)
        Assert.Contains("INSTALL FAILED. Exit code is " + exit, output);
        Assert.Equal("Host=localhost;Port=5444;UserName=cyravex-enterprise;Password=YOUR_DB_PASSWORD;Database=wynis;",
                     ServerEnvironment()["IdentityServer:ConnectionString"]);
    }

    [Fact]
    public void TypeWithoutConnectionStringAndUnknownTypeExitOne()
    {
        var (exit, output) = Tool.Run("StartCyravexServices", "-p", _installPath, "-d", "Postgres");
        Assert.Equal(1, exit);
        Assert.Contains("Database type and connection string need to be entered together.", output);

        (exit, output) = Tool.Run("StartCyravexServices", "-p", _installPath, "-d", "db2", "-c", "x");
        Assert.Equal(1, exit);
        Assert.Contains("Unsupported database type", output);
    }

    [Fact]
    public void CustomDatabaseIsValidatedByTheValidateTool()
    {
        string Validate(string conn) =>
            $"ValidateDatabaseConnect.dll -d \"{Util.ToBase64("Postgres")}\" -c \"{Util.ToBase64(conn)}\" -b";

        Assert.Equal(0, Util.RunProcess("dotnet", Validate(Tool.Pg), AppContext.BaseDirectory));
        Assert.Equal(1, Util.RunProcess("dotnet", Validate(Tool.Pg + "x"), AppContext.BaseDirectory));
    }

    [Fact]
    public async System.Threading.Tasks.Task ChildWritingMoreThanThePipeHoldsOnBothStreamsDoesNotHang()
    {
        // Without reading while the child runs, it blocks on a full pipe and this times out.
        var exit = await System.Threading.Tasks.Task.Run(() =>
            Util.RunProcess("sh", "-c \"head -c 100000 /dev/zero | tr '\\0' o; head -c 100000 /dev/zero | tr '\\0' e >&2\""))
            .WaitAsync(TimeSpan.FromSeconds(30));

        Assert.Equal(0, exit);
        Assert.Contains(Program.LogInfos, l => l.EndsWith("Process standard output: " + new string('o', 100000)));
        Assert.Contains(Program.LogInfos, l => l.EndsWith("Process error output: " + new string('e', 100000)));
    }

    [Fact]
    public void LicenceRegistrationWithoutServerReportsFailure()
    {
        Assert.Equal(10000, Util.RegisterLicenseKey(new Program.Options { LicenseKey = "key" }));
    }
}
