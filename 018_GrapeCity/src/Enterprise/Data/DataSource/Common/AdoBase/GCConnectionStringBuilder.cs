/*
 * Wraps a DbConnectionStringBuilder so that callers can read and write connection string entries
 * by name as plain strings.
 */
using System.Data.Common;

namespace GrapeCity.Enterprise.Data.DataSource.Common.AdoBase
{
    public class GCConnectionStringBuilder
    {
        DbConnectionStringBuilder _builder;

        public GCConnectionStringBuilder(string value)
        {
            _builder = new DbConnectionStringBuilder();
            // A null value is replaced with an empty string, so the builder starts with no
            // entries.
            _builder.ConnectionString = value ?? string.Empty;
        }

        public string ConnectionString
        {
            get => _builder.ConnectionString; 
            set => _builder.ConnectionString = value; 
        }

        public string GetItem(string itemName)
        {
            // Returns null when the key is absent and also when its stored value is not a string.
            return _builder.TryGetValue(itemName, out var v) ? v as string : null;
        }

        public void SetItem(string itemName, string itemValue)
        {
            _builder.Add(itemName, itemValue);
        }
    }
}
