using GrapeCity.Enterprise.Monitor.Common.Utils;
using Xunit;

public class EodsTests
{
    [Fact]
    public void EncryptThenDecryptGivesBackTheConnectionString()
    {
        var (exit, output) = Tool.Run("eods", "0", Tool.Pg);
        Assert.Equal(0, exit);
        var encrypted = output.Trim().Substring("Encrypted String: ".Length);
        Assert.DoesNotContain("postgres", encrypted);

        (exit, output) = Tool.Run("eods", "1", encrypted);
        Assert.Equal(0, exit);
        Assert.Equal("Decrypted String: " + Tool.Pg, output.Trim());
    }

    [Fact]
    public void WrongModeOrArgumentCountExitsOne()
    {
        var (exit, output) = Tool.Run("eods", "2", Tool.Pg);
        Assert.Equal(1, exit);
        Assert.StartsWith("Invalid parameter", output);

        (exit, output) = Tool.Run("eods", "0");
        Assert.Equal(1, exit);
        Assert.StartsWith("Usage: dotnet eods.dll", output);
    }

    [Fact]
    public void DecodeOfAValueNotEncodedGivesEmptySoCallersKeepThePlainValue()
    {
        Assert.Equal("", DecryptionUtils.Decode(Tool.Pg));
        Assert.Equal("", DecryptionUtils.Decode(null));
        var encoded = EncryptionUtils.Encode("secret");
        Assert.Equal("", DecryptionUtils.Decode(encoded.Substring(0, encoded.Length - 4) + "AAA="));
    }
}
