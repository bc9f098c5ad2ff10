/*
 * Holds font settings: the folders scanned for fonts, the fallback font names and an optional
 * substitute map. Each property starts at a built-in default. The private NeedSerialize helpers
 * compare each property with its default, and NeedSerialize ORs their results. Simplize builds a
 * fresh instance in which every property still at its default becomes null. FontFolder is the
 * element type of Folders and is always written out. MigrateFromPrevious on both types returns the
 * instance unchanged, so migration keeps the initial defaults.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ConfigMigration.Configuration.V51
{
    public class FontsFactorySettings : IConfigNode
    {
        /// <summary>
        /// FallbackFonts starts as a copy of this list, so adding to or removing from that
        /// property leaves the shared default as it is.
        /// </summary>
        private static readonly List<string> DefaultFallbackFonts = new List<string>()
        {
            "Microsoft Sans Serif",
            "MS UI Gothic"
        };

        /// <summary>
        /// Chosen once per process from the platform: Unix gets /usr/share/fonts, any other
        /// platform gets the Windows font folder, and subfolders are scanned.
        /// </summary>
        private static readonly FontFolder DefaultFontFolder = new FontFolder()
        {
            Path = Environment.OSVersion.Platform == PlatformID.Unix ? "/usr/share/fonts" : @"C:\Windows\Fonts",
            Recurse = true
        };

        /// <summary>
        /// Copies Path and Recurse into a new FontFolder instead of sharing DefaultFontFolder, so
        /// editing an element of Folders cannot change the value that FontFoldersNeedSerialize
        /// compares against.
        /// </summary>
        public List<FontFolder> Folders { get; set; } = new List<FontFolder>() { new FontFolder() { Path = DefaultFontFolder.Path, Recurse = DefaultFontFolder.Recurse } };

        public List<string> FallbackFonts { get; set; } = new List<string>(DefaultFallbackFonts);

        /// <summary>
        /// Null means no substitutes; any non-null dictionary, even an empty one, makes
        /// SubstitutesNeedSerialize return true.
        /// </summary>
        public Dictionary<string, string> Substitutes { get; set; } = null;

        public IConfigNode MigrateFromPrevious(IConfigNode prevNode, IConfigNode root)
        {
            return this;
        }

        private bool FontFoldersNeedSerialize()
        {
            // Null counts as default. Otherwise a count other than one, or a single folder whose
            // path (ordinal, case-sensitive) or recurse flag differs, needs writing; for example
            // the Unix default path with Recurse false returns true.
            return Folders != null &&
                   (Folders.Count != 1 || !string.Equals(Folders[0].Path, DefaultFontFolder.Path) || Folders[0].Recurse != DefaultFontFolder.Recurse);
        }

        private bool FallbackFontsNeedSerialize()
        {
            if (FallbackFonts != null)
            {
                // Order is ignored. With equal counts only membership is checked, so the two
                // default names in swapped order still count as default, while the same count with
                // one name replaced returns true.
                if (FallbackFonts.Count != DefaultFallbackFonts.Count)
                {
                    return true;
                }
                else
                {
                    return FallbackFonts.Any(f => !DefaultFallbackFonts.Contains(f));
                }
            }
            return false;
        }

        private bool SubstitutesNeedSerialize()
        {
            return Substitutes != null;
        }

        public bool NeedSerialize(IConfigNode root)
        {
            return FontFoldersNeedSerialize() ||
                    FallbackFontsNeedSerialize() ||
                    SubstitutesNeedSerialize();
        }

        public IConfigNode Simplize(IConfigNode root)
        {
            // Properties that need no output become null in the copy; the lists that are kept are
            // the same instances, not copies.
            return new FontsFactorySettings()
            {
                Folders = FontFoldersNeedSerialize() ? Folders : null,
                FallbackFonts = FallbackFontsNeedSerialize() ? FallbackFonts : null,
                Substitutes = SubstitutesNeedSerialize() ? Substitutes : null
            };
        }
    }

    public class FontFolder : IConfigNode
    {
        public string Path { get; set; }
        public bool Recurse { get; set; }

        public IConfigNode MigrateFromPrevious(IConfigNode prevNode, IConfigNode root)
        {
            return this;
        }

        /// <summary>
        /// A FontFolder is always written out, and Simplize below returns a field-by-field copy.
        /// </summary>
        public bool NeedSerialize(IConfigNode root) => true;

        public IConfigNode Simplize(IConfigNode root)
        {
            return new FontFolder()
            {
                Path = Path,
                Recurse = Recurse
            };
        }
    }
}
