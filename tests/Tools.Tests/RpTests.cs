using Xunit;

/// <summary>
/// rp's argument checks; its reset against the identity service runs in Identity.Tests
/// (RpResetsTheAdminPasswordOverLoopback).
/// </summary>
public class RpTests
{
    [Fact]
    public void BadArgumentsExitOne()
    {
        Assert.Equal((1, "Usage: dotnet rp.dll 'IdentityServerUrl' 'SecurityToken'."), Trim(Tool.Run("rp", "http://localhost")));
        Assert.Equal((1, "Invalid URI 'not a url'."), Trim(Tool.Run("rp", "not a url", "token")));
        Assert.Equal((1, "Invalid security token."), Trim(Tool.Run("rp", "http://localhost", " ")));
    }

    private static (int, string) Trim((int Exit, string Output) r) => (r.Exit, r.Output.Trim());
}
