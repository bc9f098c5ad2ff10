/*
 * Relocates files into an install layout. MoveCyravexFile moves each top-level file of a source
 * folder into install\bin and sends three config files to bin\biz. When the source and install
 * paths differ, it lifts web.config to the install root and deletes the source folder.
 */
using System;
using System.IO;
using System.Linq;
using System.ServiceProcess;

namespace StartCyravexServices
{
    internal static partial class Util
    {
        public static string CombinePaths(params string[] paths)
        {
            // Folds left, so ("a", "b", "c") becomes Combine(Combine("a", "b"), "c"), and an empty
            // array makes Aggregate throw.
            return paths.Aggregate(Path.Combine);
        }

        public static string MoveCyravexFile(string oldPath, string installPath)
        {
            string binPath = Path.Combine(installPath, "bin");
            string dstpath = Path.Combine(binPath, "biz");
            string newPath = "";

            if (!Directory.Exists(binPath))
                Directory.CreateDirectory(binPath);
            if (!Directory.Exists(dstpath))
                Directory.CreateDirectory(dstpath);


            foreach (var item in new DirectoryInfo(oldPath).GetFiles())
            {
                string itempath = item.FullName.ToLower();
                // Matches on a substring of the lowercased full path, so a file such as
                // AppConfig.json.bak also goes to biz.
                if (itempath.Contains("appconfig.json") || itempath.Contains("log4net.config") || itempath.Contains("globalization.xml"))
                {
                    string fullPath = Path.Combine(dstpath, Path.GetFileName(itempath));
                    File.Move(itempath, fullPath, true);
                }
                else
                {
                    string fullPath = Path.Combine(binPath, Path.GetFileName(itempath));
                    File.Move(itempath, fullPath, true);
                }
            }

            string webConfigPath = "";
            if (!oldPath.Equals(installPath))
            {
                webConfigPath = Path.Combine(binPath, "web.config");
                // Expects web.config in bin, for example after the loop moved it there, and moves
                // it to the install root, overwriting any copy already there.
                File.Move(webConfigPath, Path.Combine(installPath, "web.config"), true);
                RecursiveDelete(new DirectoryInfo(oldPath));
            }


            return newPath;
        }
    }
}
