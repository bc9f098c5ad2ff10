/*
 * Holds font settings: the folders to scan, fallback font names and a substitution map, the first
 * two seeded with platform or built-in defaults. Migration copies a V51 node's three members.
 * Simplification keeps only the members that differ from those defaults, so the written config
 * lists just the user's changes. The three private checks feed both NeedSerialize and Simplize, so
 * together they decide what is written.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ConfigMigration.Configuration.V60
{
    public class FontsFactorySettings : IConfigNode
    {
        /// <summary>
        /// Chosen once from the running OS: Unix picks /usr/share/fonts and any other platform the
        /// Windows fonts directory, with recursion on in both cases.
        /// </summary>
        private static readonly FontFolder DefaultFontFolder =
            new FontFolder()
            {
                Path = Environment.OSVersion.Platform == PlatformID.Unix ? "/usr/share/fonts" : @"C:\Windows\Fonts",
                Recurse = true
            };

        /// <summary>
        /// Instances start from a copy of this list, so mutating FallbackFonts in place leaves this
        /// default as it is.
        /// </summary>
        private static readonly List<string> DefaultFallbackFonts = new List<string>() {
            "Microsoft Sans Serif",
            "MS UI Gothic",
        };

        /// <summary>
        /// 字体目录列表
        /// </summary>
        [System.Xml.Serialization.XmlElement(Order = 1)]
        public List<FontFolder> Folders { get; set; } = new List<FontFolder>() {new FontFolder() {Path = DefaultFontFolder.Path, Recurse = DefaultFontFolder.Recurse}};

        /// <summary>
        /// 字体替代列表
        /// </summary>
        [System.Xml.Serialization.XmlElement(Order = 2)]
        public List<string> FallbackFonts { get; set; } = new List<string>(DefaultFallbackFonts);

        /// <summary>
        /// 默认字体设置
        /// </summary>
        [System.Xml.Serialization.XmlElement(Order = 3)]
        public Dictionary<string, string> Substitutes { get; set; }

        public IConfigNode MigrateFromPrevious(IConfigNode prevNode, IConfigNode root)
        {
            if (prevNode is Configuration.V51.FontsFactorySettings node)
            {
                FallbackFonts = node.FallbackFonts?.ToList();
                Substitutes = node.Substitutes == null ? null : new Dictionary<string, string>(node.Substitutes);
                // Each V51 folder is migrated into a new FontFolder; a null source list leaves
                // Folders null rather than restoring the default.
                Folders = node.Folders?.Select(v => new FontFolder().MigrateFromPrevious(v, root) as FontFolder)
                    .ToList();
                return this;
            }

            return this;
        }

        /// <summary>
        /// 判断，字体目录是否需要进行序列化
        /// </summary>
        /// <returns>是否需要进行序列化</returns>
        private bool FontFoldersNeedSerialize()
        {
            // Folders count as default only as a single entry whose path (ordinal, case-sensitive)
            // and recursion match the default; e.g. two folders, or one folder with Recurse false,
            // must be written. A null list is never written.
            return Folders != null &&
                   (Folders.Count != 1 || !string.Equals(Folders[0].Path, DefaultFontFolder.Path) ||
                    Folders[0].Recurse != DefaultFontFolder.Recurse);
        }

        /// <summary>
        /// 判断，字体替代列表是否需要进行序列化
        /// </summary>
        /// <returns>是否需要进行序列化</returns>
        private bool FallbackFontsNeedSerialize()
        {
            // Compares by count and membership, so order is ignored: the two defaults in swapped
            // order are not written, but adding a third name is; a list naming the same default
            // twice also counts as default.
            return FallbackFonts != null && (FallbackFonts.Count != DefaultFallbackFonts.Count ||
                                             FallbackFonts.Any(f => !DefaultFallbackFonts.Contains(f)));
        }

        /// <summary>
        /// 判断，默认字体设置是否需要进行序列化
        /// </summary>
        /// <returns>是否需要进行序列化</returns>
        private bool SubstitutesNeedSerialize()
        {
            return Substitutes != null;
        }

        public bool NeedSerialize(IConfigNode root)
        {
            return FontFoldersNeedSerialize() || FallbackFontsNeedSerialize() || SubstitutesNeedSerialize();
        }

        public IConfigNode Simplize(IConfigNode root)
        {
            return new FontsFactorySettings()
            {
                Folders = FontFoldersNeedSerialize() ? Folders : null,
                FallbackFonts = FallbackFontsNeedSerialize() ? FallbackFonts : null,
                Substitutes = SubstitutesNeedSerialize() ? Substitutes : null
            };
        }
    }
}
