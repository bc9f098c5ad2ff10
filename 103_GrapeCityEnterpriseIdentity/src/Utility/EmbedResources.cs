using System.IO;
using System.Reflection;

namespace GrapeCity.Enterprise.Identity.Utility
{
    /// <summary>
    /// Files built into the assembly under "Resources/&lt;folder&gt;/&lt;name&gt;".
    /// </summary>
    public static class EmbedResources
    {
        /// <summary>
        /// The file's content, or null when there is no such file.
        /// </summary>
        public static Stream GetResourceStream(string folder, string name)
        {
            return typeof(EmbedResources).Assembly.GetManifestResourceStream($"Resources/{folder}/{name}");
        }
    }
}
