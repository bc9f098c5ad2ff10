/*
 * Describes the "FontsFactorySettings" configuration section and converts it for the local font
 * factory. The contract classes receive the bound configuration, and ToFontsFactorySettings keeps
 * only folders that exist on disk. Fallback names and substitutes pass through unchanged, so a
 * null value stays null and the factory applies its own defaults.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Grapecity.Enterprise.ReportingWorker.Controllers
{
    internal class FolderContract
    {
        public string Path { get; set; }
        public bool Recurse { get; set; }
    }
    internal class FontsFactorySettingsContract
    {
        public List<FolderContract> Folders { get; set; }
        public List<string> FallbackFonts { get; set; }
        public Dictionary<string, string> Substitutes { get; set; }
    }

    internal class Folder
    {
        public string Path { get; set; }
        public bool Recurse { get; set; }
    }

    internal class FontsFactorySettings
    {
        public IEnumerable<Folder> Folders { get; set; }
        public IEnumerable<string> FallbackFonts { get; set; }
        public Dictionary<string, string> Substitutes { get; set; }
    }
    internal static class FontsFactorySettingsImpl
    {
        /// <summary>
        /// A missing Folders list becomes an empty array. The factory checks Any(), so an empty
        /// result, like one where every path is missing, makes it scan the OS fonts folder instead.
        /// </summary>
        internal static FontsFactorySettings ToFontsFactorySettings(this FontsFactorySettingsContract fontsFactorySettingsContract)
        {
            return new FontsFactorySettings
            {
                Folders = (from f in (fontsFactorySettingsContract.Folders ?? new List<FolderContract>())
                           where Directory.Exists(f.Path)
                           select new Folder { Path = f.Path, Recurse = f.Recurse }).ToArray(),
                FallbackFonts = fontsFactorySettingsContract.FallbackFonts,
                Substitutes = fontsFactorySettingsContract.Substitutes,
            };
        }
    }
}
