/*
 * Loads per-culture string tables for the browser-not-supported page from JSON files under
 * Resources/BrowserNotSupported and caches each parsed table in a static dictionary keyed by
 * culture. GetResourcePackage gets a checked path from GetResourceFilePath and turns an array of
 * Key/Value pairs into a dictionary. On any failure it falls back to the "en" table, either cached
 * or freshly loaded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using System.IO;

namespace Belrovan.Server.Helpers
{
    public class BrowserNotSupportResourceHelper
    {
        public class BrowserNotSupportedResource
        {
            public string Key { get; set; }
            public string Value { get; set; }
        }

        public static Dictionary<string, string> GetResourcePackage(string culture)
        {
            if (string.IsNullOrEmpty(culture))
            {
                culture = "en";
            }
            // A missing or unreadable file, duplicate keys, or a culture rejected by
            // GetResourceFilePath all end in the catch. The catch returns "en" without caching it
            // under the requested culture, so that culture is tried again on the next call. If
            // en.json also fails, the exception escapes.
            if (!_resourcePackageDic.TryGetValue(culture, out var resourcePackage))
            {
                try
                {
                    using (StreamReader sr = new StreamReader(GetResourceFilePath(culture)))
                    {
                        resourcePackage = JsonConvert.DeserializeObject<BrowserNotSupportedResource[]>(sr.ReadToEnd()).ToDictionary(k=>k.Key,v=>v.Value);
                        _resourcePackageDic.Add(culture, resourcePackage);
                    }
                }
                catch
                {
                    if (!_resourcePackageDic.TryGetValue("en", out resourcePackage))
                    {
                        using (StreamReader sr = new StreamReader($"Resources/BrowserNotSupported/en.json"))
                        {
                            resourcePackage = JsonConvert.DeserializeObject<BrowserNotSupportedResource[]>(sr.ReadToEnd()).ToDictionary(k => k.Key, v => v.Value);
                            _resourcePackageDic.Add("en", resourcePackage);
                        }
                    }
                }
            }
            return resourcePackage;
        }

        private static string GetResourceFilePath(string culture)
        {
            var baseDirectory = Path.GetFullPath("Resources/BrowserNotSupported");
            // Both paths resolve against the process's current directory. For "fr" the parent
            // directory equals the base, so the path passes; "sub/fr" or "../fr" resolve elsewhere
            // and throw.
            var filePath = Path.GetFullPath(Path.Combine(baseDirectory, culture + ".json"));
            if (!string.Equals(Path.GetDirectoryName(filePath), baseDirectory, StringComparison.Ordinal))
            {
                throw new ArgumentException("Invalid culture name.", nameof(culture));
            }
            return filePath;
        }
        private static Dictionary<string, Dictionary<string, string>> _resourcePackageDic = new Dictionary<string, Dictionary<string, string>>();
    }
}
