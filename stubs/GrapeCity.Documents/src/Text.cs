// Stand-in for GrapeCity.Documents.Text (the maker's font/text library, not served): fonts are
// read from files or bytes and looked up by family name, weight and style.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace GrapeCity.Documents.Text
{
    public class Font
    {
        private Font(byte[] data, string fullFontName)
        {
            Data = data;
            FullFontName = fullFontName;
            var name = fullFontName ?? string.Empty;
            IsBold = name.IndexOf("Bold", StringComparison.OrdinalIgnoreCase) >= 0;
            IsItalic = name.IndexOf("Italic", StringComparison.OrdinalIgnoreCase) >= 0 || name.IndexOf("Oblique", StringComparison.OrdinalIgnoreCase) >= 0;
            FamilyName = FontNames.ReadFamilyName(data) ?? name;
        }

        public byte[] Data { get; }

        public string FullFontName { get; }

        public string FamilyName { get; }

        public string FontFamilyName => FamilyName;

        public bool IsBold { get; }

        public bool IsItalic { get; }

        public static Font FromFile(string path)
        {
            return new Font(File.ReadAllBytes(path), FontNames.ReadFullName(File.ReadAllBytes(path)) ?? Path.GetFileNameWithoutExtension(path));
        }

        public static Font FromArray(byte[] data)
        {
            return new Font(data, FontNames.ReadFullName(data) ?? "font");
        }

        /// <summary>
        /// The second argument (load lazily) has no effect here: the bytes are read at once.
        /// </summary>
        public static Font FromArray(byte[] data, bool loadLazily) => FromArray(data);
    }

    /// <summary>
    /// Reads names from an OpenType 'name' table (family id 1, full name id 4).
    /// </summary>
    internal static class FontNames
    {
        public static string ReadFamilyName(byte[] data) => Read(data, 1);

        public static string ReadFullName(byte[] data) => Read(data, 4);

        private static string Read(byte[] d, int nameId)
        {
            try
            {
                int U16(int o) => (d[o] << 8) | d[o + 1];
                long U32(int o) => ((long)d[o] << 24) | ((long)d[o + 1] << 16) | ((long)d[o + 2] << 8) | d[o + 3];
                var tables = U16(4);
                for (var i = 0; i < tables; i++)
                {
                    var rec = 12 + i * 16;
                    if (d[rec] != 'n' || d[rec + 1] != 'a' || d[rec + 2] != 'm' || d[rec + 3] != 'e') continue;
                    var table = (int)U32(rec + 8);
                    var count = U16(table + 2);
                    var strings = table + U16(table + 4);
                    string fallback = null;
                    for (var n = 0; n < count; n++)
                    {
                        var r = table + 6 + n * 12;
                        if (U16(r + 6) != nameId) continue;
                        var platform = U16(r);
                        var length = U16(r + 8);
                        var offset = strings + U16(r + 10);
                        if (platform == 3 || platform == 0)
                            return System.Text.Encoding.BigEndianUnicode.GetString(d, offset, length);
                        fallback ??= System.Text.Encoding.ASCII.GetString(d, offset, length);
                    }
                    return fallback;
                }
            }
            catch (IndexOutOfRangeException)
            {
            }
            return null;
        }
    }

    public class FontCollection : IEnumerable<Font>
    {
        private readonly List<Font> _fonts = new List<Font>();
        private readonly List<Font> _fallbackFonts = new List<Font>();

        public void Add(Font font)
        {
            _fonts.Add(font);
        }

        public void AppendFallbackFonts(params Font[] fonts)
        {
            _fallbackFonts.AddRange(fonts);
        }

        public IEnumerable<Font> GetFallbackFonts()
        {
            return _fallbackFonts;
        }

        /// <summary>
        /// Adds every font file (ttf, otf) in the folder; unreadable files are skipped.
        /// </summary>
        public void RegisterDirectory(string path, bool ignoreErrors)
        {
            foreach (var file in Directory.EnumerateFiles(path).Where(f => f.EndsWith(".ttf", StringComparison.OrdinalIgnoreCase) || f.EndsWith(".otf", StringComparison.OrdinalIgnoreCase)))
            {
                try
                {
                    _fonts.Add(Font.FromFile(file));
                }
                catch (Exception) when (ignoreErrors)
                {
                }
            }
        }

        public Font FindFamilyName(string familyName, bool bold, bool italic)
        {
            var family = _fonts.Where(f => string.Equals(f.FamilyName, familyName, StringComparison.OrdinalIgnoreCase)).ToList();
            return family.FirstOrDefault(f => f.IsBold == bold && f.IsItalic == italic)
                ?? family.FirstOrDefault(f => f.IsItalic == italic)
                ?? family.FirstOrDefault();
        }

        public IEnumerator<Font> GetEnumerator() => _fonts.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
