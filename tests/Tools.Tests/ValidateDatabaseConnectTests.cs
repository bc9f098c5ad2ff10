using System;
using System.Text;
using MySql.Data.MySqlClient;
using Xunit;

public class ValidateDatabaseConnectTests
{
    private const string App = "ValidateDatabaseConnect";

    [Fact]
    public void PostgresFromPartsPrintsTheUsableConnectionString()
    {
        var (exit, output) = Tool.Run(App, "-d", "PostgreSQL", "-h", "127.0.0.1", "-P", "5432", "-u", "postgres", "-p", "postgres", "-D", "postgres");
        Assert.Equal(0, exit);
        Assert.Equal("Host=127.0.0.1;Username=postgres;Password=postgres;Port=5432;Database=postgres", output);
    }

    [Fact]
    public void WrongPasswordUnsupportedTypeAndMissingTypeExitOne()
    {
        var (exit, output) = Tool.Run(App, "-d", "postgres", "-c", "Host=127.0.0.1;Port=5432;Username=postgres;Password=wrong");
        Assert.Equal(1, exit);
        Assert.StartsWith("无效的数据库配置", output);

        (exit, output) = Tool.Run(App, "-d", "db2", "-c", "x");
        Assert.Equal((1, "数据库类型不支持"), (exit, output));

        (exit, _) = Tool.Run(App, "-h", "127.0.0.1");
        Assert.Equal(1, exit);
    }

    [Fact]
    public void Base64ArgumentsComeBackBase64WithXmlEscaped()
    {
        string B(string s) => Convert.ToBase64String(Encoding.UTF8.GetBytes(s));
        var (exit, output) = Tool.Run(App, "-b", "-f", "-d", B("postgres"), "-h", B("127.0.0.1"), "-P", B("5432"),
                                      "-u", B("postgres"), "-p", B("postgres"), "-e", B("Application Name=a&b"));
        Assert.Equal(0, exit);
        Assert.Equal("Host=127.0.0.1;Username=postgres;Password=postgres;Port=5432;Application Name=a&amp;b",
                     Encoding.UTF8.GetString(Convert.FromBase64String(output)));
    }

    [Fact]
    public void KingbaseGoesThroughThePostgresProtocol()
    {
        var (exit, output) = Tool.Run(App, "-d", "Kingbase", "-h", "127.0.0.1", "-P", "5432", "-u", "postgres", "-p", "postgres");
        Assert.Equal((0, "Username=postgres;Password=postgres;Host=127.0.0.1;Port=5432"), (exit, output));
    }

    [Fact]
    public void MySqlNeedsMaxAllowedPacketOf300MB()
    {
        using var conn = new MySqlConnection(Tool.My);
        conn.Open();
        using var cmd = conn.CreateCommand();
        cmd.CommandText = "SELECT @@GLOBAL.max_allowed_packet";
        var original = Convert.ToInt64(cmd.ExecuteScalar());
        try
        {
            cmd.CommandText = "SET GLOBAL max_allowed_packet = 67108864";
            cmd.ExecuteNonQuery();
            var (exit, output) = Tool.Run(App, "-d", "mysql", "-c", Tool.My);
            Assert.Equal(2, exit);
            Assert.Contains("The current value is 67108864Byte", output);

            cmd.CommandText = "SET GLOBAL max_allowed_packet = 314572800";
            cmd.ExecuteNonQuery();
            (exit, output) = Tool.Run(App, "-d", "MySQL", "-h", "127.0.0.1", "-P", "3306", "-u", "root", "-p", "root");
            Assert.Equal(0, exit);
            Assert.Contains("user id=root", output);
        }
        finally
        {
            cmd.CommandText = "SET GLOBAL max_allowed_packet = " + original;
            cmd.ExecuteNonQuery();
        }
    }
}
