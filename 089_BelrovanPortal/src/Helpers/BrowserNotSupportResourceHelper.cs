using Newtonsoft.Json;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Belrovan.Portal.Helpers
{
    /// <summary>
    /// Browser Not Support Resource Helper.
    /// </summary>
    public class BrowserNotSupportResourceHelper
    {
        private static Dictionary<string, Dictionary<string, string>> _resourcePackageDic = new Dictionary<string, Dictionary<string, string>>();

        /// <summary>
        /// Get browser not supported resource package by culture.
        /// </summary>
        /// <param name="culture">Browser not supported resource culture.</param>
        /// <returns>Resource package.</returns>
        public static Dictionary<string, string> GetResourcePackage(string culture)
        {
            if (string.IsNullOrEmpty(culture))
            {
                culture = "en";
            }

            Dictionary<string, string> resourcePackage = null;
            if (!_resourcePackageDic.TryGetValue(culture, out resourcePackage))
            {
                try
                {
                    using (var sr = new StreamReader($"Resource/BrowserNotSupported/{culture}.json"))
                    {
                        resourcePackage = JsonConvert.DeserializeObject<BrowserNotSupportedResource[]>(sr.ReadToEnd()).ToDictionary(k => k.Key, v => v.Value);
                        _resourcePackageDic.Add(culture, resourcePackage);
                    }
                }
                catch
                {
                    using (var sr = new StreamReader($"Resource/BrowserNotSupported/en.json"))
                    {
                        resourcePackage = JsonConvert.DeserializeObject<BrowserNotSupportedResource[]>(sr.ReadToEnd()).ToDictionary(k => k.Key, v => v.Value);
                        _resourcePackageDic.Add(culture, resourcePackage);
                    }
                }
            }

            return resourcePackage;
        }

        /// <summary>
        /// Browser not supported resource model.
        /// </summary>
        public class BrowserNotSupportedResource
        {
            /// <summary>
            /// Gets or sets resource key.
            /// </summary>
            public string Key { get; set; }

            /// <summary>
            /// Gets or sets resource value.
            /// </summary>
            public string Value { get; set; }
        }
    }
}
