/*
 * Reads JSON text embedded as manifest resources in the executing assembly, choosing the file by a
 * name prefix and a culture. GetFunctionConfig and GetSqlFunctionConfig differ only in the prefix
 * they pass. Each (culture, prefix) pair is resolved once and then served from a shared cache. A
 * missing culture falls back to English, and a failed read yields an empty string.
 */
using System.Collections.Concurrent;
using System.IO;
using System.Reflection;

namespace Grapecity.Enterprise.Server.Dataset
{
    internal static class FunctionResourceLoader
    {
        private static readonly Assembly _asm;
        private static readonly string[] _resNames;
        private static readonly ConcurrentDictionary<(string, string), string> _resDict = new ConcurrentDictionary<(string, string), string>();
        static FunctionResourceLoader()
        {
            _asm = Assembly.GetExecutingAssembly();
            _resNames = _asm.GetManifestResourceNames();
        }
        public static string GetFunctionConfig(string culture)
        {
            return GetFileContent(culture, "FnDescription");
        }
        public static string GetSqlFunctionConfig(string culture)
        {
            return GetFileContent(culture, "SqlFunction");
        }
        private static string GetFileContent(string culture, string filePrefix)
        {
            // Whatever GetFileContentImpl returns is cached for this key, including the empty
            // string from a failed read, so a failure is not retried later.
            return _resDict.GetOrAdd((culture, filePrefix), tup => GetFileContentImpl(tup.Item1, tup.Item2));
        }
        private static string GetFileContentImpl(string culture, string filePrefix)
        {
            if (string.IsNullOrEmpty(culture))
            {
                culture = "en";
            }
            // Only the part after the first "-" is used, lower-cased. For example, "zh-CN" gives
            // "cn" and the file "FnDescription-cn.json", while "en" stays "en".
            string languageName = culture.Contains("-") ? culture.Substring(culture.IndexOf('-') + 1) : culture;
            string language = languageName.ToLower();
            string filename = filePrefix + "-" + language + ".json";
            // This is a substring match against full resource names, which carry namespace
            // prefixes, so the first name containing the file name wins.
            var resName = _resNames.FirstOrDefault(a => a.Contains(filename));
            if (string.IsNullOrEmpty(resName) && language != "en")
            {
                filename = filePrefix + "-en.json";
                resName = _resNames.FirstOrDefault(a => a.Contains(filename));
            }
            Stream stream;
            try
            {
                stream = _asm.GetManifestResourceStream(resName);
#pragma warning disable CA2000
                using (StreamReader reader = new StreamReader(stream))
#pragma warning restore CA2000
                {
                    return reader.ReadToEnd();
                }
            }
            catch
            {
                // When not even the English file exists, resName is null and
                // GetManifestResourceStream throws; that ends here as an empty string.
                return "";
            }
        }
    }
}
