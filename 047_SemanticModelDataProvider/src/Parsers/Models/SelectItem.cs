using System.Collections.Generic;

namespace SemanticModelDataProvider.Parsers.Models
{
    /// <summary>
    /// A selected field: the roles leading to it, its own name, and its full name as written,
    /// which is also the field's name in the result.
    /// </summary>
    internal sealed class SelectItem
    {
        internal SelectItem(IEnumerable<string> path, string name, string fullName)
        {
            Path = new List<string>(path);
            Name = name;
            FullName = fullName;
        }

        internal List<string> Path { get; }

        internal string Name { get; }

        internal string FullName { get; }
    }
}
