/*
 * Describes one named setting whose raw value is kept as an object and read back through
 * conversions that fall back to a caller-supplied default when the value is null or cannot be
 * parsed.
 */
using System;

namespace GrapeCity.Enterprise.Identity.ExternalIdentityProvider.Configuration
{
    public enum ConfigurationItemRestriction
    {
        Mandatory,
        Optional,
        // Names other plug-in versions use for the same values.
        MayNotDelete = Mandatory,
        IsOptional = Optional
    }

    public enum ConfigurationItemValueType
    {
        Text,
        Boolean,
        Number,
        Password,
        // Names other plug-in versions use for the same values.
        String = Text,
        Bool = Boolean,
        Int = Number,
        Long = Number
    }

    public class ConfigurationItem
    {
        /// <summary>
        /// A new item is a mandatory text setting until changed.
        /// </summary>
        public ConfigurationItem()
        {
            ValueType = ConfigurationItemValueType.Text;
            Restriction = ConfigurationItemRestriction.Mandatory;
        }

        public ConfigurationItem(string name, string displayName = null, string description = null)
            : this()
        {
            Name = name;
            // A null or empty display name or description falls back to the name, so an item built
            // from "Port" alone has all three set to "Port".
            DisplayName = string.IsNullOrEmpty(displayName) ? name : displayName;
            Description = string.IsNullOrEmpty(description) ? name : description;
        }

        public string Text(string defaultValue = "")
        {
            return Value == null ? defaultValue : Value.ToString();
        }

        public bool Boolean(bool defaultValue = false)
        {
            // The string form of the value is parsed, so "True" or "false" work, while "1" or
            // "yes" return the default.
            return Value != null && bool.TryParse(Value.ToString(), out var b) ? b : defaultValue;
        }

        public long Number(long defaultValue = 0)
        {
            // "42" gives 42; "4.2" or a number beyond the long range fails to parse and returns
            // the default.
            return Value != null && long.TryParse(Value.ToString(), out var n) ? n : defaultValue;
        }

        public string Password(string defaultValue = "")
        {
            return Value == null ? defaultValue : Value.ToString();
        }

        public string Name { get; set; }
        public string DisplayName { get; set; }
        public string Description { get; set; }
        public ConfigurationItemValueType ValueType { get; set; }
        public object Value { get; set; }
        public ConfigurationItemRestriction Restriction { get; set; }
    }
}
