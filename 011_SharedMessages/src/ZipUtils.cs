/*
 * Builds, edits and unpacks zip archives on disk. Compress picks a base directory, gathers files
 * through WalkDirectoryTree when it is given a folder, and hands them to CompressCore, which
 * stores each file under its path relative to that base, using forward slashes. Append,
 * AppendEntry and both Delete overloads open an existing archive in update mode, and their changes
 * are written when the archive is disposed. Extract unpacks an archive and overwrites existing
 * files.
 */
using System.IO.Compression;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System;

namespace SharedMessages;

public static class ZipUtils
{
    public static void Compress(string sourceDirectoryName, string destinationArchiveFileName, string pattern = null)
    {
        // A directory is zipped with itself as the base, so entry names carry no top folder; a
        // single file uses its parent folder as the base. Example: compressing "C:\logs\a.txt"
        // produces one entry named "a.txt". The pattern applies only to the directory case.
        if ((File.GetAttributes(sourceDirectoryName) & FileAttributes.Directory) == FileAttributes.Directory)
        {
            IEnumerable<FileInfo> files = WalkDirectoryTree(new DirectoryInfo(sourceDirectoryName), pattern);
            CompressCore(Path.GetFullPath(sourceDirectoryName), files, destinationArchiveFileName);
        }
        else
        {
            CompressCore(Path.GetDirectoryName(Path.GetFullPath(sourceDirectoryName)), new[] { new FileInfo(sourceDirectoryName) },
                destinationArchiveFileName);
        }
    }

    /// <summary>
    /// FileMode.Open requires the archive to exist already; CreateEntry does not replace an entry
    /// of the same name, so calling this twice with one target leaves two entries under that name.
    /// </summary>
    public static void Append(string sourceZip, string target, byte[] bytes)
    {
        using (FileStream zipToOpen = new FileStream(sourceZip, FileMode.Open))
        {
            using (ZipArchive archive = new ZipArchive(zipToOpen, ZipArchiveMode.Update))
            {
                using (BinaryWriter writer = new BinaryWriter(archive.CreateEntry(target).Open()))
                {
                    writer.Write(bytes);
                }
            }
        }
    }

    public static void Delete(string sourceZip, string[] target)
    {
        using (FileStream zipToOpen = new FileStream(sourceZip, FileMode.Open))
        {
            using (ZipArchive archive = new ZipArchive(zipToOpen, ZipArchiveMode.Update))
            {
                // The loop runs backwards because Delete removes the entry from Entries, and a
                // forward loop would then skip the item after each deleted one.
                for (int i = archive.Entries.Count - 1; i >= 0; i--)
                {
                    ZipArchiveEntry entry = archive.Entries[i];
                    // Matches FullName exactly, including any folder path written with forward
                    // slashes.
                    if (target.Contains(entry.FullName))
                    {
                        entry.Delete();
                    }
                }
            }
        }
    }

    public static void Delete(string sourceZip, string regex)
    {
        using (FileStream zipToOpen = new FileStream(sourceZip, FileMode.Open))
        {
            using (ZipArchive archive = new ZipArchive(zipToOpen, ZipArchiveMode.Update))
            {
                for (int i = archive.Entries.Count - 1; i >= 0; i--)
                {
                    ZipArchiveEntry entry = archive.Entries[i];
                    // Unlike the array overload, this tests Name, the part after the last slash,
                    // so folders in the path are ignored; IsMatch succeeds on a match anywhere in
                    // the name unless the pattern is anchored.
                    if (Regex.IsMatch(entry.Name, regex))
                    {
                        entry.Delete();
                    }

                }
            }
        }
    }

    private static void CompressCore(string baseDir, IEnumerable<FileInfo> files, string destinationArchiveFileName)
    {
        // Empty input returns before the destination is created, so no empty archive file is left
        // behind.
        if (files.Count() < 1)
        {
            return;
        }

        // CreateNew throws if the destination already exists, so any earlier archive must be
        // removed first.
        using (FileStream zipToOpen = new FileStream(destinationArchiveFileName, FileMode.CreateNew))
        {
            using (ZipArchive archive = new ZipArchive(zipToOpen, ZipArchiveMode.Update))
            {
                foreach (FileInfo file in files)
                {
                    // The name is taken relative to the base directory. With base "C:\a" and
                    // file "C:\a\b\c.txt" the result is "b\c.txt".
                    string fullname = Path.GetRelativePath(baseDir, file.FullName);
                    // Backslashes become forward slashes, the separator zip entry names use;
                    // "b\c.txt" is stored as "b/c.txt".
                    if (fullname.Contains('\\'))
                    {
                        fullname = fullname.Replace('\\', '/');
                    }

                    // Path.Combine with a single argument returns that name unchanged.
                    using (BinaryWriter writer = new BinaryWriter(archive.CreateEntry(Path.Combine(fullname)).Open()))
                    {
                        // FileShare.ReadWrite lets the file be read while other handles still hold
                        // it open for writing.
                        using (FileStream openStream = File.Open(file.FullName, FileMode.Open, FileAccess.Read,
                                   FileShare.ReadWrite))
                        {
                            // The whole file is buffered, sized from its length at open time; that
                            // length is cast to int, so it must fit in an int.
                            byte[] buffer = new byte[openStream.Length];
                            int total = (int)openStream.Length;
                            int index = 0;
                            while (total > 0)
                            {
                                // Read may return fewer bytes than requested, so the loop keeps
                                // going; a zero return means the file ended early, and the rest of
                                // the buffer stays zero.
                                int count = openStream.Read(buffer, index, total);
                                if (count == 0)
                                {
                                    break;
                                }

                                index += count;
                                total -= count;
                            }

                            // The full buffer is written, including any zero tail after a short
                            // read, so the entry length always equals the length seen at open.
                            total = buffer.Length;
                            writer.Write(buffer, 0, total);
                        }
                    }
                }
            }
        }
    }

    private static IEnumerable<FileInfo> WalkDirectoryTree(DirectoryInfo root, string pattern = "*")
    {
        // The null check is needed because passing null explicitly overrides the "*" default; the
        // search covers all subdirectories.
        FileInfo[] subs = root.GetFiles(pattern ?? "*", SearchOption.AllDirectories);
        return subs;
    }

    /// <summary>
    /// Each key is a file on disk and each value is the entry name it gets; ZipFile.Open in Update
    /// mode creates the archive if it does not exist.
    /// </summary>
    public static void AppendEntry(Dictionary<string, string> entries, string targetZipFile)
    {
        using ZipArchive zip = ZipFile.Open(targetZipFile, ZipArchiveMode.Update);
        foreach (KeyValuePair<string, string> keyValuePair in entries)
        {
            zip.CreateEntryFromFile(keyValuePair.Key, keyValuePair.Value);
        }
    }

    public static void Extract(string sourceArchiveFileName, string destinationDirectoryName)
    {
        // The third argument, true, overwrites files already present in the destination.
        ZipFile.ExtractToDirectory(sourceArchiveFileName, destinationDirectoryName, true);
    }
}
