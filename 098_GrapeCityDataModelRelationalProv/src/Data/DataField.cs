using System;

namespace GrapeCity.DataModel.RelationalProvider.Data
{
    /// <summary>
    /// A column of a command's result: the alias it is reported under, the name it has in the
    /// native result and its type (null: the native column's type).
    /// </summary>
    public sealed class DataField
    {
        public DataField(string name, string alias, Type type)
        {
            Alias = alias;
            Name = name;
            Type = type;
        }

        public string Alias { get; }

        public string Name { get; }

        public Type Type { get; }
    }

    internal static class DataFields
    {
        /// <summary>
        /// The position of the field reported under the given alias, or -1.
        /// </summary>
        public static int IndexOf(DataField[] fields, string alias)
        {
            return Array.FindIndex(fields, f => string.Equals(f.Alias, alias, StringComparison.OrdinalIgnoreCase));
        }
    }
}
