using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using SharedMessages;
using Xunit;

public class SharedMessagesTests
{
    [Fact]
    public void Sha256GivesLowercaseHexDigest()
    {
        Assert.Equal("ba7816bf8f01cfea414140de5dae2223b00361a396177a9cb410ff61f20015ad", Sha256Utils.Encrypt("abc"));
        Assert.Equal(string.Empty, Sha256Utils.Encrypt(new FileInfo(Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".none"))));
    }

    [Fact]
    public void ZipCompressAppendDeleteAndExtract()
    {
        var root = Directory.CreateTempSubdirectory().FullName;
        var source = Directory.CreateDirectory(Path.Combine(root, "src")).FullName;
        File.WriteAllText(Path.Combine(source, "a.log"), "a");
        File.WriteAllText(Path.Combine(source, "b.txt"), "b");
        var zip = Path.Combine(root, "out.zip");

        ZipUtils.Compress(source, zip);
        ZipUtils.Append(zip, "c.txt", new byte[] { (byte)'c' });
        ZipUtils.Delete(zip, @"\.log$");
        var target = Path.Combine(root, "x");
        ZipUtils.Extract(zip, target);

        var names = Directory.GetFiles(target, "*", SearchOption.AllDirectories).Select(Path.GetFileName).OrderBy(n => n).ToArray();
        Assert.Equal(new[] { "b.txt", "c.txt" }, names);
        Directory.Delete(root, true);
    }
}
