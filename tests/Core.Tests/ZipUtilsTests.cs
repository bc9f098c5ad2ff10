using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using SharedMessages;
using Xunit;

public class ZipUtilsTests
{
    [Fact]
    public void Compress_DirectoryPathEndingInSeparator_KeepsWholeEntryNames()
    {
        var root = Directory.CreateTempSubdirectory().FullName;
        var source = Directory.CreateDirectory(Path.Combine(root, "src")).FullName;
        Directory.CreateDirectory(Path.Combine(source, "logs"));
        File.WriteAllText(Path.Combine(source, "b.txt"), "b");
        File.WriteAllText(Path.Combine(source, "logs", "a.log"), "a");
        var zip = Path.Combine(root, "out.zip");

        ZipUtils.Compress(source + Path.DirectorySeparatorChar, zip);

        using (var archive = ZipFile.OpenRead(zip))
            Assert.Equal(new[] { "b.txt", "logs/a.log" }, archive.Entries.Select(e => e.FullName).OrderBy(n => n, StringComparer.Ordinal));
        Directory.Delete(root, true);
    }
}
