using System;
using System.Linq;

namespace Grapecity.Enterprise.Server.Helpers
{
    /// <summary>
    /// Names of the tags the server seeds itself (ServerAsPlugin.InitializeDataStore); users may
    /// not create or rename a tag to one of them.
    /// </summary>
    public static class TagsHelper
    {
        private static readonly string[] SystemReservedTagNames = { "$untagged" };

        public static bool IsSystemReservedTagName(string tagName)
        {
            return tagName != null && SystemReservedTagNames.Contains(tagName.Trim(), StringComparer.OrdinalIgnoreCase);
        }
    }
}
