/*
 * Plain mutable description of a custom role: name, category, sort order and one action with its
 * string values.
 */
using System.Collections.Generic;

namespace Grapecity.Enterprise.Server.Plugins
{
    public class CustomRole
    {
        public string Name { get; set; }

        public string Category { get; set; }

        public int Order { get; set; }

        public KeyValuePair<CustomRoleActions, IEnumerable<string>> Actions { get; set; }
    }
}
