using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;

namespace GrapeCity.DataModel.RelationalProvider.Definition
{
    /// <summary>
    /// An object of the data source view that keeps its settings in the extended properties of
    /// the System.Data object it wraps, so that they travel with the DataSet schema.
    /// </summary>
    public abstract class Item
    {
        private readonly Dictionary<string, object> _statisticalProperties = new Dictionary<string, object>();

        protected abstract PropertyCollection Properties { get; }

        /// <summary>
        /// Figures gathered from the data (row counts, widths, unique values), kept in memory.
        /// </summary>
        public IDictionary<string, object> StatisticalProperties => _statisticalProperties;

        protected string GetStringOrDefault(string name)
        {
            return GetStringOrDefault(Properties, name);
        }

        protected static string GetStringOrDefault(PropertyCollection properties, string name)
        {
            return properties.ContainsKey(name) ? Convert.ToString(properties[name], CultureInfo.InvariantCulture) ?? string.Empty : string.Empty;
        }

        protected void SetString(string name, string value)
        {
            Properties[name] = value;
        }

        protected void SetStringIfNotDefault(string name, string value)
        {
            if (string.IsNullOrEmpty(value))
                Properties.Remove(name);
            else
                Properties[name] = value;
        }

        protected T GetEnumOrDefault<T>(string name) where T : struct
        {
            return GetEnumOrDefault<T>(Properties, name);
        }

        protected static T GetEnumOrDefault<T>(PropertyCollection properties, string name) where T : struct
        {
            T result;
            return Enum.TryParse(GetStringOrDefault(properties, name), out result) ? result : default(T);
        }

        protected void SetEnumIfNotDefault<T>(string name, T value) where T : struct
        {
            SetStringIfNotDefault(name, value.Equals(default(T)) ? null : value.ToString());
        }

        protected bool GetBooleanOrDefault(string name)
        {
            bool result;
            return bool.TryParse(GetStringOrDefault(name), out result) && result;
        }

        protected void SetBooleanIfNotDefault(string name, bool value)
        {
            SetStringIfNotDefault(name, value ? bool.TrueString : null);
        }

        protected int GetIntOrDefault(string name, int defaultValue)
        {
            int result;
            return int.TryParse(GetStringOrDefault(name), NumberStyles.Integer, CultureInfo.InvariantCulture, out result) ? result : defaultValue;
        }

        protected void SetInt(string name, int value)
        {
            Properties[name] = value.ToString(CultureInfo.InvariantCulture);
        }
    }

}

namespace GrapeCity.DataModel.RelationalProvider
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;

    internal static class StatisticalPropertiesExtensions
    {
        public static T GetValueOrDefault<T>(this IDictionary<string, object> properties, string name)
        {
            object value;
            if (properties.TryGetValue(name, out value) && value != null)
                return (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
            return default(T);
        }
    }
}

namespace GrapeCity.DataModel.RelationalProvider.Definition
{
    public enum ColumnType
    {
        Column,
        Expression,
        // A column read from the database, as opposed to an expression.
        DB = Column
    }

    public enum DateTimeMode
    {
        Default,
        Local,
        Utc,
        Unspecified
    }
}
