using System;
using System.IO;
using System.Text;
using System.Xml;
using GrapeCity.Enterprise.Monitor.Common.Utils;
using StartCyravexServices;
using Xunit;

public class StartCyravexServicesTests : IDisposable
{
    private const string Conf = "<?xml version=\"1.0\" encoding=\"utf-8\"?><SystemConfig><Version>6.0</Version>" +
                                "<GlobalSettings><EnableEncryptedConnectionString>false</EnableEncryptedConnectionString></GlobalSettings>" +
                                "<Services><Server><Urls>http://*:51980</Urls><Storage /></Server></Services></SystemConfig>";

    private readonly string _installPath = Path.Combine(Path.GetTempPath(), Tool.UniqueName("cyravex_"));

    private string ConfPath => Path.Combine(_installPath, "Monitor", "conf", "Cyravex.conf");

    public StartCyravexServicesTests()
    {
        Directory.CreateDirectory(Path.GetDirectoryName(ConfPath));
        File.WriteAllText(ConfPath, Conf);
    }

    public void Dispose() => Directory.Delete(_installPath, true);

    [Fact]
    public void FilledConfHoldsEncryptedConnectionStringsTheMonitorDecodes()
    {
        Util.FillCyravexConf(ConfPath, "Postgres", Tool.Pg, false, false, true);

        var doc = new XmlDocument();
        doc.Load(ConfPath);
        Assert.Equal("true", doc.SelectSingleNode("/SystemConfig/GlobalSettings/EnableEncryptedConnectionString").InnerText);
        Assert.Single(doc.SelectNodes("/SystemConfig/Services/Server/Storage"));
        Assert.Equal("Database=wynserverdata;" + Tool.Pg, DecryptionUtils.Decode(doc.SelectSingleNode("//Server/Storage/ConnectionString").InnerText));
        Assert.Equal("Database=wyndatacache;" + Tool.Pg, DecryptionUtils.Decode(doc.SelectSingleNode("//Server/DataExtraction/ConnectionString").InnerText));
        Assert.Equal("Database=wynis;" + Tool.Pg, DecryptionUtils.Decode(doc.SelectSingleNode("//Server/IdentityServer/ConnectionString").InnerText));
    }

    [Fact]
    public void InstallerRunFillsTheBuiltInDatabaseThenStopsWhereNoBundledPostgresIs()
    {
        var (exit, output) = Tool.Run("StartCyravexServices", "-p", _installPath, "-w");

        Assert.Equal(301, exit); // no bundled PostgreSQL zip (ErrorType.UnzipPostgresZipFailed)
        Assert.Contains("INSTALL FAILED. Exit code is " + exit, output);
        var doc = new XmlDocument();
        doc.Load(ConfPath);
        Assert.Equal("Host=localhost;Port=5444;UserName=cyravex-enterprise;Password=YOUR_DB_PASSWORD;Database=wynis;",
                     doc.SelectSingleNode("//Server/IdentityServer/ConnectionString").InnerText);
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
    public void LicenceRegistrationWithoutServerReportsFailure()
    {
        Assert.Equal(10000, Util.RegisterLicenseKey(new Program.Options { LicenseKey = "key" }));
    }
}
