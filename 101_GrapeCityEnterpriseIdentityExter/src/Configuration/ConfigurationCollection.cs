/*
 * Holds an ordered list of configuration items that can be looked up by position or by name, with
 * names compared ignoring case. The typed getters find an item through the name indexer and return
 * the caller's default when none matches; otherwise they pass that default on to the item's own
 * conversion. The editing methods check their input, change the one list in place and return the
 * same instance, so calls can be chained as in collection.Add(a).Add(b).
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.Enterprise.Identity.ExternalIdentityProvider.Configuration
{
    public class ConfigurationCollection : IEnumerable<ConfigurationItem>
    {
        private readonly IList<ConfigurationItem> _configs;

        public ConfigurationCollection()
        {
            _configs = new List<ConfigurationItem>();
        }

        public ConfigurationCollection(IEnumerable<ConfigurationItem> configs)
        {
            // ToList builds a new list, so later changes to the passed sequence do not reach this
            // collection.
            _configs = configs.ToList();
        }

        public int Count => _configs.Count;

        public ConfigurationItem this[int index] => _configs[index];

        /// <summary>
        /// Returns the first item whose name matches ignoring case, or null when none does, so
        /// "Port" and "PORT" find the same item.
        /// </summary>
        public ConfigurationItem this[string name] => _configs.FirstOrDefault(c => c.Name.Equals(name, StringComparison.OrdinalIgnoreCase));

        public string Text(string name, string defaultValue = "")
        {
            var item = this[name];
            return item == null ? defaultValue : item.Text(defaultValue);
        }

        public bool Boolean(string name, bool defaultValue = false)
        {
            var item = this[name];
            return item == null ? defaultValue : item.Boolean(defaultValue);
        }

        public long Number(string name, long defaultValue = 0)
        {
            var item = this[name];
            return item == null ? defaultValue : item.Number(defaultValue);
        }

        public string Password(string name, string defaultValue = "")
        {
            var item = this[name];
            return item == null ? defaultValue : item.Password(defaultValue);
        }

        public ConfigurationCollection Add(ConfigurationItem config)
        {
            if (config == null)
                throw new ArgumentNullException(nameof(config));

            if (string.IsNullOrEmpty(config.Name))
                throw new InvalidOperationException("Configuration name can not be empty.");

            // Names stay unique ignoring case: adding "port" when "Port" exists throws, since the
            // name indexer would only ever return the first of the two.
            if (_configs.Any(c => c.Name.Equals(config.Name, StringComparison.OrdinalIgnoreCase)))
                throw new InvalidOperationException($"Configuration with name '{config.Name}' already exists.");

            _configs.Add(config);

            return this;
        }

        public ConfigurationCollection Insert(int index, ConfigurationItem config)
        {
            if (config == null)
                throw new ArgumentNullException(nameof(config));
            if (string.IsNullOrEmpty(config.Name))
                throw new InvalidCastException("Configuration name can not be empty.");

            // Out-of-range positions are clamped instead of rejected: with 3 items, index -2
            // inserts at the front and index 7 appends at position 3.
            index = index < 0 ? 0 : index > _configs.Count ? _configs.Count : index;
            _configs.Insert(index, config);

            return this;
        }

        public ConfigurationCollection Update(string name, ConfigurationItem config)
        {
            if (string.IsNullOrEmpty(name) || config == null)
                throw new ArgumentNullException();

            if (string.IsNullOrEmpty(config.Name))
                throw new InvalidOperationException("Configuration name can not be empty.");

            var item = _configs.FirstOrDefault(c => c.Name.Equals(name, StringComparison.OrdinalIgnoreCase));
            if (item == null)
                throw new InvalidOperationException($"Configuration with name '{name}' does not exist.");

            // The duplicate check is skipped when the new name equals the old one ignoring case,
            // so an item can be replaced by one that only changes the casing of its name; renaming
            // to another existing name throws.
            if (!name.Equals(config.Name, StringComparison.OrdinalIgnoreCase) &&
                _configs.Any(c => c.Name.Equals(config.Name, StringComparison.OrdinalIgnoreCase)))
                throw new InvalidOperationException($"Configuration with name '{config.Name}' already exists.");

            // Writing at the found position keeps the item's place in the order.
            _configs[_configs.IndexOf(item)] = config;

            return this;
        }

        public ConfigurationCollection Update(int index, ConfigurationItem config)
        {
            if (index < 0 || index >= _configs.Count)
                throw new IndexOutOfRangeException();
            if (config == null)
                throw new ArgumentNullException();
            if (string.IsNullOrEmpty(config.Name))
                throw new InvalidOperationException("Configuration name can not be empty.");

            // Same rule as the name-based Update: keeping the name at this index, in any casing,
            // is allowed, while taking a name used by another item throws.
            if (!_configs[index].Name.Equals(config.Name, StringComparison.OrdinalIgnoreCase) &&
              _configs.Any(c => c.Name.Equals(config.Name, StringComparison.OrdinalIgnoreCase)))
                throw new InvalidOperationException($"Configuration with name '{config.Name}' already exists.");

            _configs[index] = config;

            return this;
        }

        public ConfigurationCollection Remove(string name)
        {
            if (string.IsNullOrEmpty(name))
                throw new ArgumentNullException(nameof(name));

            // Only the first match is removed, and a missing name throws instead of doing nothing.
            var item = _configs.FirstOrDefault(c => c.Name.Equals(name, StringComparison.OrdinalIgnoreCase));
            if (item == null)
                throw new InvalidOperationException($"Configuration with name '{name}' does not exist.");

            _configs.Remove(item);

            return this;
        }

        public ConfigurationCollection Remove(int index)
        {
            if (index < 0 || index >= _configs.Count)
                throw new IndexOutOfRangeException();

            _configs.RemoveAt(index);

            return this;
        }

        public IEnumerator<ConfigurationItem> GetEnumerator()
        {
            return _configs.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
